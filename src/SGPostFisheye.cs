/*
 * Warps the camera image with a lens-style distortion. Init builds the material from
 * fishEyeShader, and each frame OnRenderImage scales the two strengths into an intensity vector
 * before a single blit through the material.
 */
using UnityEngine;

//******************************************
//******************************************
// MODULE REQUIREMENTS
[RequireComponent(typeof(Camera))]

//******************************************
//******************************************
// MODULE CLASS
public class SGPostFisheye : MonoBehaviour
{	
	// Resources used
	public Shader fishEyeShader;
	
	/// <summary>
	/// Only the horizontal strength is multiplied by the aspect ratio, while the vertical one is
	/// scaled by tfov alone.
	/// </summary>
	public float strengthX = -0.25f; 
	public float strengthY = 0.0f; 
	
	Material fishEyeMaterial;
	
	bool isSupported; 

	//******************************************
	//******************************************
	// INIT
	public void Init() 
	{	
		//******************************************
		// VALIDATE
		if (!SystemInfo.supportsImageEffects || fishEyeShader==null || !fishEyeShader.isSupported)
		{
			return;
		}
		
		//******************************************
		// SET FLAGS
		isSupported = true;

		//******************************************
		// SET MATERIAL
		fishEyeMaterial = new Material(fishEyeShader);
		fishEyeMaterial.hideFlags = HideFlags.HideAndDontSave;
	}
	
	//******************************************
	//******************************************
	// ON RENDER IMAGE
	public void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		//******************************************
		// VALIDATE
		if (!isSupported)
		{
			// Disable
			enabled = false;
			
			//******************************************
			// NO EFFECT
			Graphics.Blit(source, destination);
			return;
		}

		float tfov = 0.15625f;
		// For a 1920 by 1080 source, aspect is about 1.778, so the default strengthX of -0.25
		// gives -0.25 × 1.778 × 0.15625 ≈ -0.069 for x and z, and a strengthY of 0 gives 0 for y
		// and w.
		var aspect = source.width * 1.0f / (source.height * 1.0f);
		
		//******************************************
		// SET MATERIAL VALUES
		fishEyeMaterial.SetVector("intensity", new Vector4(strengthX * aspect * tfov, strengthY * tfov, strengthX * aspect * tfov, strengthY * tfov)); 

		//******************************************
		// RENDER
		Graphics.Blit(source, destination, fishEyeMaterial); 
	}
	
}
