using UnityEngine;

//******************************************
//******************************************
// MODULE REQUIREMENTS
[RequireComponent(typeof(Camera))]

//******************************************
//******************************************
// MODULE CLASS
public class SGPostVignette : MonoBehaviour
{	
	// Resources used
	public Shader vignetteShader;
	
	/// <summary>
	/// Darkening of the corners; 0 leaves the image as it is.
	/// </summary>
	public float intensity = 0.0f;
	public float blur = 0.0f;
	public float blurSpread = 0.75f;
	public float chromaticAberration = 0.0f;
	
	Material vignetteMaterial;
	
	bool isSupported; 

	//******************************************
	//******************************************
	// INIT
	public void Init() 
	{	
		//******************************************
		// VALIDATE
		if (!SystemInfo.supportsImageEffects || vignetteShader==null || !vignetteShader.isSupported)
		{
			return;
		}
		
		//******************************************
		// SET FLAGS
		isSupported = true;

		//******************************************
		// SET MATERIAL
		vignetteMaterial = new Material(vignetteShader);
		vignetteMaterial.hideFlags = HideFlags.HideAndDontSave;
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

		//******************************************
		// BLURRED CORNERS
		// A half-size copy, blurred by blurSpread, is blended into the corners by blur.
		RenderTexture rt = RenderTexture.GetTemporary(source.width / 2, source.height / 2, 0, source.format);
		vignetteMaterial.SetVector("_Parameter", new Vector4(blurSpread, -blurSpread, 0.0f, 0.0f));
		Graphics.Blit(source, rt, vignetteMaterial, 0);
		
		//******************************************
		// SET MATERIAL VALUES
		vignetteMaterial.SetTexture("_BlurTex", rt);
		vignetteMaterial.SetFloat("_Intensity", intensity);
		vignetteMaterial.SetFloat("_Blur", blur);
		vignetteMaterial.SetFloat("_ChromaticAberration", chromaticAberration);

		//******************************************
		// RENDER
		Graphics.Blit(source, destination, vignetteMaterial, 1); 
		RenderTexture.ReleaseTemporary(rt);
	}
	
}
