/*
 * Layers camera shake effects over the local pose read in Start. Each effect is an enumerator that
 * yields one offset per frame, and Shake queues either the built-in decaying sequence or a
 * caller's own. Update advances every effect once, drops the finished ones, adds their positions
 * and multiplies their rotations onto the saved pose, then writes the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShakeController : MonoBehaviour
{
    /// <summary>
    /// Offset one effect yields for one frame: position is added to the base local position and
    /// quat is multiplied onto the base rotation.
    /// </summary>
    public class CameraEffectTransform
    {
        public Vector3 position;
        public Quaternion quat;
    }

    protected Vector3 originalPosition;
    protected Quaternion originalOrientation;

    /// <summary>
    /// Rotations combine in the order the effects were added, which matters because quaternion
    /// products don't commute.
    /// </summary>
    protected readonly List<IEnumerator<CameraEffectTransform>> cameraEffects = new List<IEnumerator<CameraEffectTransform>>();

    void Start()
    {
        originalOrientation = transform.localRotation;
        originalPosition = transform.localPosition;
    }

    /// <summary>
    /// Reuses one CameraEffectTransform, so Current must be read before the next MoveNext.
    /// Amplitude scales by coeff, the share of time left: with time 0.5 at 60 fps it drops about
    /// 0.033 a frame and reaches 0.5 after 15 frames. The frame that reaches zero yields coeff 0,
    /// which puts the camera back on the base pose.
    /// </summary>
    IEnumerator<CameraEffectTransform> DefaultShakeSequence(Vector3 forces, float angularShake, float time, Vector3 posSpeed, float angularSpeed)
    {
        Vector3 stateForces = Vector3.zero;
        float stateAngular = 0;
        bool shakeAngular = angularShake > 0;
        bool shakeForces = forces != Vector3.zero;

        var currentEffectTransform = new CameraEffectTransform()
        {
            position = Vector3.zero,
            quat = Quaternion.identity,
        };

        bool shaking = true;

        float maxTime = time;
        while (shaking)
        {
            time -= Time.deltaTime;
            if (time <= 0)
            {
                time = 0;
                shaking = false;
            }

            float coeff = time / maxTime;

            if (shakeForces)
            {
                // The phase grows by posSpeed per second on each axis and goes through
                // UtilityFunctions.Mirror before it is scaled by forces and coeff.
                stateForces += posSpeed * Time.deltaTime;
                Vector3 currentForces = Vector3.Scale(UtilityFunctions.Mirror(stateForces, Vector3.one), forces) * coeff;
                currentEffectTransform.position = Vector3.zero + currentForces;
            }

            if (shakeAngular)
            {
                stateAngular += angularSpeed * Time.deltaTime;
                float currentAngle = UtilityFunctions.Mirror(stateAngular, 1) * angularShake * coeff;
                currentEffectTransform.quat = Quaternion.AngleAxis(currentAngle, Vector3.forward);
            }

            yield return currentEffectTransform;
        }
    }

    public void Shake(Vector3 forces, float angularShake, float time, Vector3 shakeSpeed, float angularSpeed)
    {
        cameraEffects.Add(DefaultShakeSequence(forces, angularShake, time, shakeSpeed, angularSpeed));
    }

    public void Shake(IEnumerator<CameraEffectTransform> customShakeSequence)
    {
        cameraEffects.Add(customShakeSequence);
    }

    void Update()
    {
        // With no effects the transform is not written, so moves made elsewhere stay until the
        // next shake starts again from the saved pose.
        if (cameraEffects.Count == 0)
        {
            return;
        }

        var effectResultPosition = originalPosition;
        var effectResultQuat = originalOrientation;

        for (int i = 0; i < cameraEffects.Count; ++i)
        {
            var cameraEffect = cameraEffects[i];
            if (!cameraEffect.MoveNext())
            {
                // Removal shifts the later effects down, and i-- rechecks the one that moved into
                // this slot, so it does not skip a frame.
                cameraEffects.RemoveAt(i);
                i--;
            }
            else
            {
                var currentEffectTransform = cameraEffect.Current;
                effectResultPosition += currentEffectTransform.position;
                effectResultQuat *= currentEffectTransform.quat;
            }
        }

        transform.localPosition = effectResultPosition;
        transform.localRotation = effectResultQuat;
    }
}
