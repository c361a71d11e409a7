/*
 * Forwards each render of this tile to the PlanarReflection and WaterBase components, passing the
 * tile's transform and the camera about to draw it. Only unassigned references are looked up at
 * Start, on the parent when there is one and otherwise on this object. Components still absent are
 * skipped.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaterTile : MonoBehaviour    
{
    public PlanarReflection		reflection;
    public WaterBase			waterBase;
    
    public void  Start ()
    {
        AcquireComponents ();
    }
    
    void  AcquireComponents ()
    {
        if (!reflection)
        {
            if (transform.parent) {
                reflection = transform.parent.GetComponent<PlanarReflection>();
            }
            else {
                reflection = transform.GetComponent<PlanarReflection>();
            }
        }
        
        if (!waterBase)
        {
            if (transform.parent) {
            	waterBase = transform.parent.GetComponent<WaterBase>();
            }
            else {
            	waterBase = transform.GetComponent<WaterBase>();            
            }
        }
    }
    
    public void  OnWillRenderObject ()
    {
        if (reflection) {
        	reflection.WaterTileBeingRendered (transform, Camera.current);
        }
        
        if (waterBase) {
        	waterBase.WaterTileBeingRendered (transform, Camera.current);
        }
    }
}
