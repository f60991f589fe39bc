/*
 * On Awake, finds each shared material under this object, inactive children included, whose shader
 * name contains CurvedMaterialManager.CURVED_SHADER_GROUP. Each is registered with the scene's
 * CurvedMaterialManager, and its _QOffset is set to the manager's current curve values with w
 * zero.
 */
using UnityEngine;

public class RegisterCurvedMaterials : MonoBehaviour 
{
	public void Awake()
	{
		// A CurvedMaterialManager must exist when this Awake runs, because the lookup result is
		// used without a null check.
		CurvedMaterialManager manager = FindObjectOfType(typeof(CurvedMaterialManager)) as CurvedMaterialManager;
		
		Renderer[] childRenderers = GetComponentsInChildren<Renderer>(true);
		for(int i = 0; i < childRenderers.Length; ++i)
		{
			for(int j = 0; j < childRenderers[i].sharedMaterials.Length; ++j)
			{
				if(childRenderers[i].sharedMaterials[j] != null && childRenderers[i].sharedMaterials[j].shader.name.Contains(CurvedMaterialManager.CURVED_SHADER_GROUP))
				{
					manager.RegisterCurvedMaterial(childRenderers[i].sharedMaterials[j]);
					// Shared materials are changed, so every renderer using them gets the new
					// offset.
					childRenderers[i].sharedMaterials[j].SetVector("_QOffset", new Vector4(manager.CurrentCurvedValues.x, manager.CurrentCurvedValues.y, manager.CurrentCurvedValues.z, 0f));
				}
			}
		}
	}
}
