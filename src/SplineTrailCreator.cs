/*
 * Builds a crystal trail from its child transforms named 1, 2, 3 and so on, spawning an empty
 * child GameObject named after diamondType at each computed point. Awake places the points either
 * at fixed spacing along straight segments or at even steps along a Catmull-Rom curve with random
 * offsets, then removes this component. OnDrawGizmos runs the same layout through the gizmo
 * drawers, so the editor preview follows the same settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class SplineTrailCreator : MonoBehaviour
{
    [SerializeField, Tooltip("水晶类型")]
    public DiamondDictionary.DiamondType diamondType;
    /// <summary>
    /// 直线:和最后一个顶点重合的节点间的间隔；曲线:生成节点间顶点数量
    /// </summary>
    [SerializeField, Tooltip("直线:水晶间隔；曲线:一条线上水晶数量")]
    public int spawnThickness = 1;
    /// <summary>
    /// 平面上建议偏移量，正数最大偏移量
    /// </summary>
    [SerializeField, Tooltip("曲线:水晶在生成平面上的偏差")]
    public float width = 1f;
    ///<sumary>
    /// 起始位置物体偏移量
    /// </sumary> 
    [SerializeField, Tooltip("曲线:各位置偏差系数，用于放大缩小偏差")]
    public float startScale = 1;
    ///<sumary>
    /// 中间位置物体偏移量
    /// </sumary> 
    [SerializeField, Tooltip("曲线:各位置偏差系数，用于放大缩小偏差")]
    public float middleScale = 1;
    ///<sumary>
    /// 最后位置物体偏移量
    /// </sumary> 
    [SerializeField, Tooltip("曲线:各位置偏差系数，用于放大缩小偏差")]
    public float endScale = 1;
    ///<sumary>
    /// 垂直轨迹平面法向量
    /// </sumary> 
    [SerializeField, Tooltip("曲线:生成水晶平面的法向量")]
    public Vector3 trailPlaneNormal = Vector3.forward;
    ///<sumary>
    /// 垂直于轨迹平面方向偏移量
    /// </sumary> 
    [SerializeField, Tooltip("曲线:水晶在法向量上的偏差")]
    public float trailPlaneNormalOffset;

    /// <summary>
    /// 直线是否随机旋转
    /// </summary>
    [SerializeField, Tooltip("水晶是否随机旋转")]
    public bool RandomRotation = false;
    /// <summary>
    /// 生成直线水晶轨迹
    /// </summary>
    [SerializeField, Tooltip("true为直线，false为CatmullRom曲线")]
    public bool DrawStrightLine = false;

    public void Awake()
    {
        List<Transform> nodes = GetNodes();
        if (DrawStrightLine)
        {
            GenerateStrigheLine(nodes);
        }
        else
        {
            GenerateTrail(nodes);
        }
        // Removing the component right after spawning means the trail is generated only once per
        // instance.
        DestroyImmediate(this);
    }

    private List<Transform> GetNodes()
    {
        List<Transform> transforms = new List<Transform>();
        // The lookup stops at the first missing number, so children 1, 2 and 4 yield only two
        // nodes.
        int count = 1;
        Transform childTransform = transform.FindChild(count.ToString());
        while (childTransform != null)
        {
            transforms.Add(childTransform);
            count++;
            childTransform = transform.FindChild(count.ToString());
        }
        return transforms;
    }
    /// <summary>
    /// 使用曲线生成水晶轨迹
    /// </summary>
    /// <param name="transforms">控制点</param>
    protected void GenerateTrail(IList<Transform> transforms)
    {
        if (transforms.Count < 2)
            return;

        for (int s = 0; s < transforms.Count - 1; s++)
        {
            // The outer control points are clamped to the ends, so the first and last segments
            // reuse their end node as the missing neighbour.
            Vector3 p0 = transforms[Mathf.Max(s - 1, 0)].position;
            Vector3 p1 = transforms[s].position;
            Vector3 p2 = transforms[s + 1].position;
            Vector3 p3 = transforms[Mathf.Min(s + 2, transforms.Count - 1)].position;
            for (int i = 0; i < spawnThickness; i++)
            {
                // t is progress over the whole trail and t0 is progress within this segment: with
                // three nodes and spawnThickness 4, s = 1 and i = 2 give t = 6/8 = 0.75 and t0 =
                // 0.5. t0 never reaches 1, so no point is computed at the end of the last segment.
                float t = 1f * (s * spawnThickness + i) / ((transforms.Count - 1) * spawnThickness);
                float t0 = 1f * i / spawnThickness;
                //水晶生成位置
                Vector3 pixelPos = GetPointWithOffsetFromSplineSegment(p0, p1, p2, p3, t0, Random.Range(-1f, 1f) * width * 0.5f * GetScaleForState(t));

                SpawnObjectToPosition(pixelPos);
            }
        }
    }
    /// <summary>
    /// 获取曲线起始顶点出，中点处，最终顶点处。将scale系数通过插值得到整条曲线任意位置出水晶偏差
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    protected float GetScaleForState(float t)
    {
        // These are piecewise linear weights: t = 0 gives startScale, 0.5 gives middleScale, 1
        // gives endScale, and 0.25 gives half startScale plus half middleScale.
        float lerpOut = Mathf.Min(Mathf.Max(1 - t * 2, 0), 1);
        float lerpIn = Mathf.Max((t - 0.5f) * 2, 0);
        return startScale * lerpOut + middleScale * (1 - lerpOut - lerpIn) + endScale * lerpIn;
    }

    protected void DrawDebugSpline(IList<Transform> transforms, int samplePointsPerSegment)
    {
        if (transforms.Count < 2)
            return;

        Vector3 prevPosition = transforms[0].position;

        for (int s = 0; s < transforms.Count - 1; s++)
        {
            Vector3 p0 = transforms[Mathf.Max(s - 1, 0)].position;
            Vector3 p1 = transforms[s].position;
            Vector3 p2 = transforms[s + 1].position;
            Vector3 p3 = transforms[Mathf.Min(s + 2, transforms.Count - 1)].position;

            for (int i = 0; i < samplePointsPerSegment; i++)
            {
                float t0 = 1f * i / samplePointsPerSegment;
                float t = 1f * (s * samplePointsPerSegment + i) / ((transforms.Count - 1) * samplePointsPerSegment);

                float curScale = GetScaleForState(t);

                Vector3 pixelPos = UtilityFunctions.InterpolateFromCatmullRomSpline(p0, p1, p2, p3, t0);

                Gizmos.color = Color.white;
                Gizmos.DrawLine(prevPosition, pixelPos);

                Vector3 normal = GetSplineNormal(UtilityFunctions.CatmullRomTangent(p0, p1, p2, p3, t0));

                Gizmos.color = Color.green;
                // With zero width there is no sideways spread to show, so a sphere marks the point
                // instead.
                if (Mathf.Approximately(0f, width))
                {
                    Gizmos.DrawSphere(pixelPos, 0.25f);
                }
                else
                {
                    // The green bar covers the sideways offset range that GenerateTrail draws
                    // from, half of width times the scale on each side of the curve.
                    Gizmos.DrawLine(pixelPos - 0.5f * width * normal * curScale, pixelPos + 0.5f * width * normal * curScale);
                }
                prevPosition = pixelPos;
            }
        }
    }

    protected void SpawnObjectToPosition(Vector3 pos)
    {
        string name = DiamondDictionary.GetNameByType(diamondType);
        GameObject newParent = new GameObject(name);
        newParent.transform.parent = this.gameObject.transform;
        newParent.transform.position = pos;
        if (RandomRotation)
            newParent.transform.rotation = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward);
    }

    protected Vector3 GetSplineNormal(Vector3 tangent)
    {
        // Crossing the tangent with trailPlaneNormal gives a unit direction in the trail plane,
        // square to the curve. A tangent parallel to the plane normal gives a zero cross, and the
        // sideways offset vanishes.
        return Vector3.Cross(tangent, trailPlaneNormal).normalized;
    }

    /// 在曲线上找到指定位置点
    /// 在曲线不同位置处水晶方向不同
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <param name="p3"></param>
    /// <param name="p4"></param>
    /// <param name="t"></param>
    /// <param name="offset"></param>
    protected Vector3 GetPointWithOffsetFromSplineSegment(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, float t, float offset)
    {
        Vector3 pixelPos = UtilityFunctions.InterpolateFromCatmullRomSpline(p1, p2, p3, p4, t);
        Vector3 normal = GetSplineNormal(UtilityFunctions.CatmullRomTangent(p1, p2, p3, p4, t));
        //曲线上点+曲线某处切线移动方向上偏差（随机）
        return pixelPos + normal * offset + Random.Range(-trailPlaneNormalOffset, trailPlaneNormalOffset) * trailPlaneNormal;
    }

    protected void OnDrawGizmos()
    {
        List<Transform> transforms = GetNodes();
        if (DrawStrightLine)
        {
            DrawDebugStrightLine(transforms);
        }
        else
        {
            // spawnThickness doubles as the sample count per segment, so the preview samples the
            // curve at the same parameters GenerateTrail spawns at.
            DrawDebugSpline(transforms, spawnThickness);
        }
    }
    protected void GenerateStrigheLine(IList<Transform> nodes)
    {
        // A non-positive spacing would never advance the step loop, so it is rejected up front.
        if (nodes.Count < 2 || spawnThickness <= 0)
            return;
        for (int i = 0; i < nodes.Count - 1; i++)
        {
            Vector3 nodePosture = nodes[i].position;
            Vector3 nextNodePosture = nodes[i + 1].position;
            Vector3 dirctionVector = (nextNodePosture - nodePosture).normalized;
            Vector3 spawnPoint = nodePosture;
            // This starts at minus the segment length. Two coincident nodes give a zero direction
            // and a dot of 0, so the loop is skipped.
            float dotResult = Vector3.Dot(nodePosture - nextNodePosture, dirctionVector);
            // Each pass spawns the current point and stops once the next step reaches or passes
            // the end node. A 5-unit segment with spacing 2 spawns at 0, 2 and 4; a 4-unit one
            // spawns at 0 and 2, leaving 4 to the next segment's start.
            while (dotResult < 0)
            {
                Vector3 nextSpawnPoint = spawnPoint + dirctionVector * spawnThickness;
                dotResult = Vector3.Dot(nextSpawnPoint - nextNodePosture, dirctionVector);
                SpawnObjectToPosition(spawnPoint);
                spawnPoint = nextSpawnPoint;
            }
        }
    }

    protected void DrawDebugStrightLine(IList<Transform> nodes)
    {
        if(nodes.Count < 2 || spawnThickness <= 0)
            return;
        for (int i = 0; i < nodes.Count - 1; i++)
        {
            Vector3 nodePosture = nodes[i].position;
            Vector3 nextNodePosture = nodes[i + 1].position;
            Vector3 dirctionVector = (nextNodePosture - nodePosture).normalized;
            Vector3 spawnPoint = nodePosture;
            // This uses the same stepping as GenerateStrigheLine, so the spheres mark exactly the
            // spawn points; the last white dash runs to the first step at or past the next node.
            float dotResult = Vector3.Dot(nodePosture - nextNodePosture, dirctionVector);
            while (dotResult < 0)
            {
                Vector3 nextSpawnPoint = spawnPoint + dirctionVector * spawnThickness;
                dotResult = Vector3.Dot(nextSpawnPoint - nextNodePosture, dirctionVector);
                Gizmos.color = Color.white;
                Gizmos.DrawLine(spawnPoint, nextSpawnPoint);
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(spawnPoint, 0.25f);
                spawnPoint = nextSpawnPoint;
            }
        }
    }
}
