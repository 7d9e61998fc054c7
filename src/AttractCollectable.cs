/*
 * Pulls nearby collectables toward the hero and collects them, one frame at a time, for as long as
 * Attract stays true. Each frame, CollectLoop looks for colliders in a sphere around the player
 * (or this object). It maps them to distinct active Collectables that pass the optional filter,
 * moves each one toward the centre, and calls Collect on any that ends up close enough.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While Attract is on, CollectLoop pulls the collectables within attractRadius of the hero that
/// pass CollectableFilter (all of them without a filter) toward him at attractSpeed, and collects
/// each one that gets within collectDistance.
/// </summary>
public class AttractCollectable : MonoBehaviour
{
    public float attractRadius = 15f;
    public float attractSpeed = 40f;
    public float collectDistance = 1f;

    public bool Attract { get; set; }

    public Func<Collectable, bool> CollectableFilter;

    public IEnumerator CollectLoop()
    {
        // Attract is checked once per frame, so setting it to false ends the coroutine after the
        // current frame's pass.
        while (Attract)
        {
            // Falls back to this object's own transform when there is no IngameController in the
            // scene or it has no player.
            Transform center = transform;
            if (SceneSingletonRequireExisting<IngameController>.DoesInstanceExist && SceneSingletonRequireExisting<IngameController>.Instance.Player != null)
            {
                center = SceneSingletonRequireExisting<IngameController>.Instance.Player.transform;
            }

            // A set, because one collectable with several colliders is found several times;
            // without it, the collectable would move and be collected more than once per frame.
            HashSet<Collectable> pulled = new HashSet<Collectable>();
            foreach (Collider coll in Physics.OverlapSphere(center.position, attractRadius, ~0))
            {
                Collectable collectable = coll.GetComponentInParent<Collectable>();
                if (collectable == null || !collectable.gameObject.activeInHierarchy || pulled.Contains(collectable))
                {
                    continue;
                }
                if (CollectableFilter != null && !CollectableFilter(collectable))
                {
                    continue;
                }
                pulled.Add(collectable);
            }

            foreach (Collectable collectable in pulled)
            {
                // MoveTowards caps each step at attractSpeed times deltaTime, for example 40 ×
                // 0.02 = 0.8 units, and never overshoots the centre.
                collectable.transform.position = Vector3.MoveTowards(collectable.transform.position, center.position, attractSpeed * Time.deltaTime);
                if (Vector3.Distance(collectable.transform.position, center.position) <= collectDistance)
                {
                    collectable.Collect();
                }
            }
            yield return null;
        }
    }
}
