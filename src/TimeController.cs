/*
 * Keeps one time-scale factor per TimeLayer, either set at once or blended over real time, and
 * scales Time.deltaTime by a layer's factor. Instance creates the component on a new GameObject on
 * first use. Layers exist only once Start has filled them all with 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeController : MonoBehaviour {
	private static TimeController instance;

	// Should the whole game be paused (game resumed), instantly change movement speed to normal time scale or interpolate to reach normal speed by time,
	// or speed up the whole game, etc., we use layers to separate those effects and combine them later.
	protected Dictionary<TimeLayer, float> LayerTimeScale = new Dictionary<TimeLayer, float>();

	public static TimeController Instance {
		get {
			if(instance == null) {
				GameObject obj = new GameObject("TimeController");
				instance = obj.AddComponent<TimeController>();
			}
			
			return instance;
		}
	}

	// Use this for initialization
	void Start () {
		System.Array vs = System.Enum.GetValues(typeof(TimeLayer));
		foreach(TimeLayer value in vs)
			LayerTimeScale[value] = 1.0f;
	}
	
	public float getDeltaTimeWithLayer(TimeLayer layer) {
		return Time.deltaTime * getTimeScaleWithLayer(layer);
	}
	
	public float getTimeScaleWithLayer(TimeLayer layer) {
		// Before Start has run, or for a layer not in the table, the factor is 0, so the scaled
		// delta time is 0 too.
		if(LayerTimeScale.ContainsKey(layer))
			return LayerTimeScale[layer];
		else
			return 0;
	}
	
	public void setTimeScaleWithLayers(TimeLayer layer, float scale) {
		// Unknown layers are ignored rather than added.
		if(LayerTimeScale.ContainsKey(layer))
			LayerTimeScale[layer] = scale;
	}
	
	public void setTimeScaleWithLayers(TimeLayer layer, float scale, float duration) {
		if(LayerTimeScale.ContainsKey(layer))
			StartCoroutine(TimeScaleChangeSequence(layer, scale, duration));
	}
	
	public void setTimeScaleWithLayers(List<TimeLayer> layers, float scale) {
		for(int i = 0; i < layers.Count; i++) {
			TimeLayer layer = layers[i];
			if(LayerTimeScale.ContainsKey(layer))
				LayerTimeScale[layer] = scale;
		}
	}
	
	public void setTimeScaleWithLayers(List<TimeLayer> layers, float scale, float duration) {
		if(layers.Count <= 0)
			return;	
			// Unlike the other overloads, this one does not check the layers here. The first layer
			// must already be in the table, as the sequence reads its value.
			StartCoroutine(TimeScaleChangeSequence(layers, scale, duration));
	}
	
	protected IEnumerator TimeScaleChangeSequence(List<TimeLayer> layers, float scale, float duration) {
		// A zero duration is replaced by 0.001 seconds to avoid dividing by zero; the blend then
		// finishes within about a frame.
		if(Mathf.Approximately(duration, 0.0f))
			duration = 0.001f;

		// Cache current timescale
		float from = LayerTimeScale[layers[0]];
		float to = scale;
		float t = 0.0f;
		
		bool act = true;
		float lastTime = Time.realtimeSinceStartup;
		
		// Interpolate the time scale
		while(act) {
			// Real time is used, so Time.timeScale does not slow the blend. Example: from 1 to 0
			// over 0.5 s gives 0.5 after 0.25 real seconds.
			t += ((Time.realtimeSinceStartup - lastTime) / duration);
			lastTime = Time.realtimeSinceStartup;
			
			// t is clamped to 1 on the last step, so each layer ends exactly at the target scale.
			if(t >= 1.0f) {
				act = false;
				t = 1.0f;
			}
			for(int i = 0; i < layers.Count; i++) {
				TimeLayer layer = layers[i];
				if(LayerTimeScale.ContainsKey(layer))
					LayerTimeScale[layers[i]] = (1 - t) * from + t * to;
			}
			
			yield return null;
		}
	}
	
	protected IEnumerator TimeScaleChangeSequence(TimeLayer layer, float scale, float duration) {
		List<TimeLayer> layers = new List<TimeLayer>() {layer};
		// The single-layer overload wraps the layer in a list and waits for the list version to
		// finish.
		yield return TimeScaleChangeSequence(layers, scale, duration);
	}
}
