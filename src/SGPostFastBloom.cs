/*
 * Adds a bloom glow by blurring a quarter-size copy of the frame and handing it back to the shader
 * for a final composite. Init builds the material from bloomShader and sets isSupported.
 * OnRenderImage then chains four blits: passes 1, 2 and 3 at quarter size and pass 0 at full size.
 * It borrows temporary render textures and releases each one once the next pass has read it.
 */
using UnityEngine;

//******************************************
//******************************************
// MODULE REQUIREMENTS
[RequireComponent(typeof(Camera))]

//******************************************
//******************************************
// MODULE CLASS
public class SGPostFastBloom : MonoBehaviour
{	
	// Members
	bool isSupported = false;
	Material bloomMaterial = null;
	
	public float blurSize = 3.0f;
	/// <summary>
	/// These are private and have no setter here, so intensity 0.15 and threshold 0.0 are fixed
	/// values packed into the w and z of _Parameter.
	/// </summary>
	private float intensity = 0.15f;
	private float threshold = 0.0f;
	
	//******************************************
	//******************************************
	// INIT
	// Check to see if each supported
	public void Init() 
	{
		//******************************************
		// VALIDATE
		if (!SystemInfo.supportsImageEffects || bloomShader==null || !bloomShader.isSupported)
		{
			return;
		}
		
		//******************************************
		//******************************************
		// SET FLAGS
		isSupported = true;
		
		//******************************************
		// SET MATERIAL
		bloomMaterial = new Material(bloomShader);
		bloomMaterial.hideFlags = HideFlags.HideAndDontSave;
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
		
		float widthOverHeight = 0.5f;
		
		//******************************************
		// PROCESS IMAGE
		// Set parameters
		bloomMaterial.SetVector ("_Parameter", new Vector4 (blurSize * widthOverHeight, 0.0f, threshold, intensity));
		source.filterMode = FilterMode.Bilinear;
		
		// Integer division truncates, so a 1366 by 768 source gives a 341 by 192 target.
		var quarterResolution = source.width / 4;
		var quarterResolutionHeight = source.height / 4;
		var quarterRezColor = RenderTexture.GetTemporary (quarterResolution, quarterResolutionHeight, 0, source.format);
		quarterRezColor.filterMode = FilterMode.Bilinear;
		Graphics.Blit (source, quarterRezColor, bloomMaterial, 1);
		
		bloomMaterial.SetVector ("_Parameter", new Vector4 (blurSize * widthOverHeight, 0.0f, threshold, intensity));
		var halfRezColorDown = RenderTexture.GetTemporary (quarterResolution, quarterResolutionHeight, 0, source.format);
		halfRezColorDown.filterMode = FilterMode.Bilinear;
		Graphics.Blit (quarterRezColor, halfRezColorDown, bloomMaterial, 2);
		// Each temporary is released right after it has been read, so at most two temporaries are
		// held at once.
		RenderTexture.ReleaseTemporary (quarterRezColor);
		quarterRezColor = halfRezColorDown;
		
		halfRezColorDown = RenderTexture.GetTemporary (quarterResolution, quarterResolutionHeight, 0, source.format);
		halfRezColorDown.filterMode = FilterMode.Bilinear;
		Graphics.Blit (quarterRezColor, halfRezColorDown, bloomMaterial, 3);
		RenderTexture.ReleaseTemporary (quarterRezColor);
		quarterRezColor = halfRezColorDown;
		bloomMaterial.SetTexture ("_Bloom", quarterRezColor);
		// Pass 0 reads the full-size source plus the blurred result bound as _Bloom, and that last
		// temporary is released only after this blit.
		Graphics.Blit (source, destination, bloomMaterial, 0);

		RenderTexture.ReleaseTemporary (quarterRezColor);
	}
		
	public Shader bloomShader = null;

}
