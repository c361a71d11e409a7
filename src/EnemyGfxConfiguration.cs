/*
 * Gives each non-boss enemy a random texture from textureList on its first child skinned mesh
 * renderer, once on wake; bosses and objects without an Enemy are left unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyGfxConfiguration : MonoBehaviour {
	
	public List<Texture> textureList;
	
	Enemy enemyScript;
	
	void Awake () {
		enemyScript = GetComponent<Enemy>();
		
		if (enemyScript != null) {
		
			// No boss = boss has it's own model
			if (enemyScript.IsBoss == false) {
				
				SkinnedMeshRenderer skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
				if (skinnedMeshRenderer == null) { 
					return;
				}
				
				// The integer Random.Range excludes its maximum, so the index runs from 0 to Count
				// minus one.
				int texturePosition = Random.Range(0, textureList.Count);
				skinnedMeshRenderer.material.SetTexture("_MainTex", textureList[texturePosition]);
			}
		}
	}
}
