/*
 * Copies specularLight's forward direction into the water material's _WorldLightDir every frame,
 * in edit mode too. It fetches the WaterBase again if it is missing and skips the write when the
 * light or the shared material is absent.
 */
using UnityEngine;




[ExecuteInEditMode]
[RequireComponent(typeof(WaterBase))]
public class SpecularLighting : MonoBehaviour    
{
    public Transform		specularLight;
	
    private WaterBase		waterBase;
	
    
    public void  Start()
    {
        waterBase = (WaterBase)gameObject.GetComponent(typeof(WaterBase));
    }
    public void  Update()
    {
        if (!waterBase)
        {
            waterBase = (WaterBase)gameObject.GetComponent(typeof(WaterBase));
        }
        if (specularLight && waterBase.sharedMaterial)
        {
            waterBase.sharedMaterial.SetVector("_WorldLightDir", specularLight.transform.forward);
        }
         
    }    
}
