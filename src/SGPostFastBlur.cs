/*
 * Blurs the camera image at reduced resolution and writes the result to the screen. Init builds
 * the material from blurShader. When supported, OnRenderImage runs shader pass 0 into a smaller
 * temporary, then passes 1 and 2 each into a fresh temporary, and finally copies the last one to
 * the destination with a plain blit.
 */
using UnityEngine;

//******************************************
//******************************************
// MODULE REQUIREMENTS
[RequireComponent(typeof(Camera))]

//******************************************
//******************************************
// MODULE CLASS
public class SGPostFastBlur : MonoBehaviour
{	
	// Members
	bool isSupported = false;
	Material blurMaterial = null;
	
	public float blurSize = 3.0f;
	/// <summary>
	/// A shift count: 1 halves each dimension and also halves the offset scale widthMod.
	/// </summary>
	private int downsample = 1;
	
	//******************************************
	//******************************************
	// INIT
	// Check to see if each supported
	public void Init() 
	{
		//******************************************
		// VALIDATE
		if (!SystemInfo.supportsImageEffects || blurShader==null || !blurShader.isSupported)
		{
			return;
		}
		
		//******************************************
		//******************************************
		// SET FLAGS
		isSupported = true;
			
		//******************************************
		// SET MATERIAL
		blurMaterial = new Material(blurShader);
		blurMaterial.hideFlags = HideFlags.HideAndDontSave;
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
		
		float FSAAWidthMod = 1.0f;
		
		//******************************************
		// PROCESS IMAGE
		// Set parameters
		float widthMod = 1.0f / (1.0f * (1 << downsample));
		// With downsample 1, widthMod is 1/2, so the default blurSize of 3 gives x = 1.5 and y =
		// -1.5.
		blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));
		source.filterMode = FilterMode.Bilinear;
		
		// A 1280 by 720 source shifted right by 1 gives a 640 by 360 target.
		int rtW = source.width >> downsample;
		int rtH = source.height >> downsample;
		RenderTextureFormat rtFormat =  source.format;
		
		// downsample
		RenderTexture rt = RenderTexture.GetTemporary(rtW, rtH, 0, rtFormat);
		
		rt.filterMode = FilterMode.Bilinear;
		Graphics.Blit(source, rt, blurMaterial, 0);
		
		// FSAAWidthMod is 1.0, so this writes the same values as before.
		blurMaterial.SetVector("_Parameter", new Vector4(blurSize * FSAAWidthMod * widthMod, -blurSize * FSAAWidthMod * widthMod, 0.0f, 0.0f));
		RenderTexture rt2 =  RenderTexture.GetTemporary(rtW, rtH, 0, rtFormat);
		
		rt2.filterMode = FilterMode.Bilinear;
		Graphics.Blit(rt, rt2, blurMaterial, 1);
		RenderTexture.ReleaseTemporary(rt);
		rt = rt2;
		
		rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, rtFormat);
		rt2.filterMode = FilterMode.Bilinear;
		Graphics.Blit(rt, rt2, blurMaterial, 2);
		RenderTexture.ReleaseTemporary(rt);
		rt = rt2;
		
		// The final blit has no material, so it only scales the blurred texture up to the
		// destination size.
		Graphics.Blit(rt, destination);
		RenderTexture.ReleaseTemporary(rt);
	}

	public Shader blurShader = null;

}
