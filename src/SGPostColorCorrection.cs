/*
 * Applies a per-channel colour correction to the camera image: Init bakes the red, green and blue
 * curves into a small lookup texture and builds a material, and OnRenderImage binds that texture
 * and the saturation value to the material and blits the frame through it. Init has to run before
 * rendering, because OnRenderImage depends on the isSupported flag and the material that only Init
 * sets. Without them the component disables itself and copies the frame unchanged.
 */
using UnityEngine;

//******************************************
//******************************************
// MODULE REQUIREMENTS
[RequireComponent(typeof(Camera))]

//******************************************
//******************************************
// MODULE CLASS
public class SGPostColorCorrection : MonoBehaviour
{	
	//******************************************
	//******************************************
	// Members
	public AnimationCurve redChannel;
	public AnimationCurve greenChannel;
	public AnimationCurve blueChannel;
	/// <summary>
	/// Sent to the shader as _Saturation on every frame, so an edit takes effect on the next
	/// render. Curve edits only show after Init runs again.
	/// </summary>
	public float saturation = 0.87f;
	
	//******************************************
	//******************************************
	// Members
	public Shader colorCorrectionShader;

	/// <summary>
	/// A 256 by 4 lookup texture in which rows 0, 1 and 2 hold the red, green and blue curves, with
	/// each value copied into all three colour components.
	/// </summary>
	Texture2D rgbChannelTex;
	Material colorCorrectionMaterial;

	bool isSupported;

	//******************************************
	//******************************************
	// INIT
	public void Init() 
	{
		//******************************************
		// SUPPORTED
		if (!SystemInfo.supportsImageEffects || !colorCorrectionShader || !colorCorrectionShader.isSupported)
		{
			return;
		}
		
		//******************************************
		// SET FLAGS
		isSupported = true;
		
		//******************************************
		// SET MATERIAL
		colorCorrectionMaterial = new Material(colorCorrectionShader);
		colorCorrectionMaterial.hideFlags = HideFlags.HideAndDontSave;
		
		//******************************************
		// INIT COLOR ANIMATION TEXTURE
		rgbChannelTex = new Texture2D (256, 4, TextureFormat.ARGB32, false, true);
		rgbChannelTex.hideFlags = HideFlags.HideAndDontSave;
		// Clamp keeps lookups at the 0 and 1 ends from wrapping to the opposite column.
		rgbChannelTex.wrapMode = TextureWrapMode.Clamp;
		
		//******************************************
		// TWEEN ANIMATION
		if ( redChannel!=null && greenChannel!=null && blueChannel!=null )
		{
			// Samples each curve in steps of 1/255 and writes column x, where i = x/255. For example, i
			// = 128/255 lands in column 128.
			for (int x = 0; x <= 255; x++)
			{
				float i = x / 255.0f;
				// Curve output is clamped because ARGB32 holds values from 0 to 1, so a curve
				// value of 1.3 is stored as 1.0.
				float rCh = Mathf.Clamp(redChannel.Evaluate(i), 0.0f, 1.0f);
				float gCh = Mathf.Clamp(greenChannel.Evaluate(i), 0.0f, 1.0f);
				float bCh = Mathf.Clamp(blueChannel.Evaluate(i), 0.0f, 1.0f);

				rgbChannelTex.SetPixel(x, 0, new Color(rCh, rCh, rCh) );
				rgbChannelTex.SetPixel(x, 1, new Color(gCh, gCh, gCh) );
				rgbChannelTex.SetPixel(x, 2, new Color(bCh, bCh, bCh) );
			}
			
			//******************************************
			// SAVE
			rgbChannelTex.Apply();
		}
	}

	//******************************************
	//******************************************
	// SET SCALER
	public void SetPostEffectScaler(float fValue)
	{
		colorCorrectionMaterial.SetFloat ("_PostFXScaler", fValue);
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
			//******************************************
			// SET FLAGS
			enabled = false;
			
			//******************************************
			// NO EFFECT
			Graphics.Blit(source, destination);
			return;
		}
	
		//******************************************
		// SET MATERIAL
		colorCorrectionMaterial.SetTexture ("_RgbTex", rgbChannelTex);
		colorCorrectionMaterial.SetFloat ("_Saturation", saturation);
		
		//******************************************
		// RENDER
		Graphics.Blit(source,destination,colorCorrectionMaterial);
	}
}
