using System;

/// <summary>
/// Small helpers shared by the game's code.
/// </summary>
public static class UtilityFunctions
{
    /// <summary>
    /// True for null, and for an engine object that has been destroyed.
    /// </summary>
    public static bool IsNull<T>(T obj)
    {
        object o = obj;
        if (o == null)
        {
            return true;
        }
        UnityEngine.Object engineObject = o as UnityEngine.Object;
        if (!ReferenceEquals(engineObject, null))
        {
            return engineObject == null;
        }
        return false;
    }

    /// <summary>
    /// Parses the name of a member of T (or its number, when that number is a member). On failure,
    /// null or empty input included, success is false and defaultValue is returned.
    /// </summary>
    public static T StringToEnum<T>(string value, out bool success, T defaultValue, bool ignoreCase = false) where T : struct
    {
        T result;
        if (!string.IsNullOrEmpty(value) && Enum.TryParse<T>(value.Trim(), ignoreCase, out result) &&
            Enum.IsDefined(typeof(T), result))
        {
            success = true;
            return result;
        }
        success = false;
        return defaultValue;
    }

    public static T StringToEnum<T>(string value, T defaultValue, bool ignoreCase = false) where T : struct
    {
        bool success;
        return StringToEnum<T>(value, out success, defaultValue, ignoreCase);
    }

    /// <summary>
    /// Case-sensitive; gives default(T) when the string names no member.
    /// </summary>
    public static T StringToEnum<T>(this string value) where T : struct
    {
        bool success;
        return StringToEnum<T>(value, out success, default(T));
    }

    public static T StringToEnum<T>(this string value, out bool success) where T : struct
    {
        return StringToEnum<T>(value, out success, default(T));
    }

    /// <summary>
    /// A random entry of the list; default(T) for an empty list.
    /// </summary>
    public static T GetRandomEntryFromList<T>(System.Collections.Generic.IList<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Moves t in a straight line from from to to; rate is the part of the way covered per second,
    /// e.g. 0.5 takes two seconds.
    /// </summary>
    public static System.Collections.IEnumerator MoveToPosition(UnityEngine.Transform t, UnityEngine.Vector3 from, UnityEngine.Vector3 to, float rate)
    {
        return MoveAlong(t, from, () => to, rate, false);
    }

    /// <summary>
    /// Moves t from from to target (plus offset), following target as it moves; rate as above.
    /// </summary>
    public static System.Collections.IEnumerator MoveToPosition(UnityEngine.Transform t, UnityEngine.Vector3 from, UnityEngine.Transform target, float rate, UnityEngine.Vector3 offset)
    {
        return MoveAlong(t, from, () => target.position + offset, rate, false);
    }

    /// <summary>
    /// As MoveToPosition to a moving target, but t keeps its depth (z).
    /// </summary>
    public static System.Collections.IEnumerator MoveToPositionIgnoringZ(UnityEngine.Transform t, UnityEngine.Vector3 from, UnityEngine.Transform target, float rate, UnityEngine.Vector3 offset)
    {
        return MoveAlong(t, from, () => target.position + offset, rate, true);
    }

    /// <summary>
    /// Moves t to the boss's hit position plus offset, keeping t's depth (z); rate as above.
    /// </summary>
    public static System.Collections.IEnumerator MoveToBossHitPosition(UnityEngine.Transform t, UnityEngine.Vector3 from, float rate, UnityEngine.Vector3 offset)
    {
        return MoveAlong(t, from, () => SceneSingletonRequireExisting<IngameController>.Instance.BossInstance.HitPosition + offset, rate, true);
    }

    private static System.Collections.IEnumerator MoveAlong(UnityEngine.Transform t, UnityEngine.Vector3 from, Func<UnityEngine.Vector3> to, float rate, bool keepZ)
    {
        float part = 0f;
        while (part < 1f)
        {
            part = rate > 0f ? UnityEngine.Mathf.Min(1f, part + rate * UnityEngine.Time.deltaTime) : 1f;
            UnityEngine.Vector3 position = UnityEngine.Vector3.Lerp(from, to(), part);
            if (keepZ)
            {
                position.z = t.position.z;
            }
            t.position = position;
            yield return null;
        }
    }

    /// <summary>
    /// Hits every living entity within radius of center that is not on source's side with source's
    /// damage, or kills it outright when killInstantly. The boss is spared unless includeBoss.
    /// </summary>
    public static void DestroyEnemiesAroundArea(BattleEntity source, UnityEngine.Vector3 center, float radius, bool includeBoss = false, bool killInstantly = false)
    {
        System.Collections.Generic.HashSet<BattleEntity> hit = new System.Collections.Generic.HashSet<BattleEntity>();
        foreach (UnityEngine.Collider coll in UnityEngine.Physics.OverlapSphere(center, radius, ~0))
        {
            BattleEntity entity = coll.GetComponentInParent<BattleEntity>();
            if (entity == null || hit.Contains(entity) || entity.OnSameSide(source.sidedWith)
                || entity.VitalityStatus != BattleEntity.EntityVitalityStatus.Alive || (entity is BossEntity && !includeBoss))
            {
                continue;
            }
            hit.Add(entity);
        }
        foreach (BattleEntity entity in hit)
        {
            if (killInstantly)
            {
                entity.StartDyingSequence(source.damageType, source);
            }
            else
            {
                entity.TakeDamage(source.ActualDamage, source.DamageDealer, source.damageType);
            }
        }
    }

    /// <summary>
    /// Plays each particle system of the array; a null array or entry is skipped.
    /// </summary>
    public static void OptionalPlayParticles(this UnityEngine.ParticleSystem[] particles)
    {
        if (particles == null)
        {
            return;
        }
        foreach (UnityEngine.ParticleSystem particle in particles)
        {
            if (particle != null)
            {
                particle.Play();
            }
        }
    }

    /// <summary>
    /// Stops each particle system of the array; a null array or entry is skipped.
    /// </summary>
    public static void OptionalStopParticles(this UnityEngine.ParticleSystem[] particles)
    {
        if (particles == null)
        {
            return;
        }
        foreach (UnityEngine.ParticleSystem particle in particles)
        {
            if (particle != null)
            {
                particle.Stop();
            }
        }
    }

    /// <summary>
    /// Puts the list in a random order, in place.
    /// </summary>
    public static void Shuffle<T>(System.Collections.Generic.IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; --i)
        {
            list.Swap(i, UnityEngine.Random.Range(0, i + 1));
        }
    }

    /// <summary>
    /// Puts target at a world position and rotation kept for a world part's spawn.
    /// </summary>
    public static void CopyTransformWorldInRespawnsInfoList(UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, UnityEngine.Transform target)
    {
        target.position = position;
        target.rotation = rotation;
    }

    /// <summary>
    /// The point at t (0..1) between p1 and p2 on the uniform Catmull-Rom spline through p0..p3.
    /// </summary>
    public static UnityEngine.Vector3 InterpolateFromCatmullRomSpline(UnityEngine.Vector3 p0, UnityEngine.Vector3 p1, UnityEngine.Vector3 p2, UnityEngine.Vector3 p3, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * (2.0f * p1 + (p2 - p0) * t + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * t2 + (3.0f * p1 - p0 - 3.0f * p2 + p3) * t3);
    }

    /// <summary>
    /// The derivative of InterpolateFromCatmullRomSpline at t: the direction of the curve there.
    /// </summary>
    public static UnityEngine.Vector3 CatmullRomTangent(UnityEngine.Vector3 p0, UnityEngine.Vector3 p1, UnityEngine.Vector3 p2, UnityEngine.Vector3 p3, float t)
    {
        return 0.5f * ((p2 - p0) + 2.0f * (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * t + 3.0f * (3.0f * p1 - p0 - 3.0f * p2 + p3) * t * t);
    }

    /// <summary>
    /// Folds value back and forth into -bound..bound as between two mirrors: a triangle wave that
    /// starts at 0, reaches bound at value bound, 0 at 2 bound and -bound at 3 bound. 0 for a
    /// bound of 0.
    /// </summary>
    public static float Mirror(float value, float bound)
    {
        bound = Math.Abs(bound);
        if (bound <= 0.0f)
        {
            return 0.0f;
        }
        float period = 4.0f * bound;
        float t = (value + bound) % period;
        if (t < 0.0f)
        {
            t += period;
        }
        return t < 2.0f * bound ? t - bound : 3.0f * bound - t;
    }

    /// <summary>
    /// Mirror on each axis, with that axis's bound.
    /// </summary>
    public static UnityEngine.Vector3 Mirror(UnityEngine.Vector3 value, UnityEngine.Vector3 bound)
    {
        return new UnityEngine.Vector3(Mirror(value.x, bound.x), Mirror(value.y, bound.y), Mirror(value.z, bound.z));
    }

    /// <summary>
    /// The transform's path from its root, names joined by '/'.
    /// </summary>
    public static string GetFullName(this UnityEngine.Transform transform)
    {
        string fullName = transform.name;
        for (UnityEngine.Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            fullName = parent.name + "/" + fullName;
        }
        return fullName;
    }
}
