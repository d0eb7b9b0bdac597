/*
 * For a point light, each LateUpdate publishes position with inverse squared range (range 10 gives
 * 0.01) and color with intensity as global shader vectors.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class BelderoUberLight : MonoBehaviour {

	Light _light;

	void Start () {
		_light = GetComponent<Light>();
	}
	
	void LateUpdate () {
		if (!_light)
			return;

		if (_light.type != LightType.Point)
			return;

		Vector4 v;
		v = transform.position;

		v.w = 1.0f / (_light.range * _light.range);
		Vector4 c;
		c.x = _light.color.r;
		c.y = _light.color.g;
		c.z = _light.color.b;
		c.w = _light.intensity;

		Shader.SetGlobalVector("_LightPosSize", v);
		Shader.SetGlobalVector("_LightColor", c);
	}
}
