/*
 * Saves the lightmap binding of each MeshRenderer under LightMapObj into listRendererProperty, a
 * serialized list, so the bindings are stored with the component. SaveLightMapProperty clears the
 * list and rebuilds it on each call, copying the baked and realtime index and scale-offset values.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using talnorio.Mainlobby;

public class LightMapManager : MonoBehaviour {

	[SerializeField]
	public List<RendererProperty> listRendererProperty = new List<RendererProperty>();

	[SerializeField]
	private GameObject LightMapObj = null;

	public void SaveLightMapProperty() {
		listRendererProperty.Clear();

		List<MeshRenderer> listMesh = LightMapObj.GetComponentsInChildren<MeshRenderer>().ToList();

		for (int i = 0; i < listMesh.Count; ++i) {
			// An index of -1 means Unity assigned no baked lightmap to this renderer, so it has
			// nothing to save.
			if (listMesh[i].lightmapIndex == -1)
				continue;

			RendererProperty pr = new RendererProperty();

			pr.name = listMesh[i].name;
			pr.lightmapIndex = listMesh[i].lightmapIndex;
			pr.lightmapScaleOffset = listMesh[i].lightmapScaleOffset;
			pr.realtimeLightmapIndex = listMesh[i].realtimeLightmapIndex;
			pr.realtimeLightmapScaleOffset = listMesh[i].realtimeLightmapScaleOffset;

			listRendererProperty.Add(pr);
		}
	}
}
