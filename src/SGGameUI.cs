/*
 * Links the game UI to the shared utilities, device settings, text pool and camera, and provides
 * SGTextRect, a world-space text label built on a TextMesh. ScriptInit must run before any label
 * is initialized, because labels reach those objects through the one SGGameUI found on the core
 * object. Each label adds itself to a static registry when it is constructed, so
 * OnResolutionChange can resize every live label for the current DPI factor. A label's rendered
 * position is its base position plus a separate swipe offset. Long text can be word-wrapped
 * greedily to a fixed width.
 */
using UnityEngine;

public partial class SGGameUI : MonoBehaviour
{
	private SGCoreLogic CoreLogic;
	private SGGameUtils GameUtils;
	private SGDeviceSpecific DeviceSpecific;
	private GameObject m_hUIParent;
	private Transform m_hTextPoolTransform;
	private Transform m_hMainCameraTransform;
	public bool m_bScriptInitiated;

	public void ScriptInit()
	{
		Init();
	}

	private void Init()
	{
		UnityEngine.Debug.Log("ACTIVATED: Game UI");

		// Components are located by scene object name; a failed Find makes the following
		// GetComponent or transform access throw before m_bScriptInitiated is set.
		GameUtils = (SGGameUtils)GameObject.Find("core").GetComponent(typeof(SGGameUtils));
		CoreLogic = (SGCoreLogic)GameObject.Find("core").GetComponent(typeof(SGCoreLogic));
		DeviceSpecific = (SGDeviceSpecific)GameObject.Find("device").GetComponent(typeof(SGDeviceSpecific));
		m_hUIParent = GameObject.Find("maincamera/ui");
		GameObject hTextPoolObject = GameObject.Find("textpool");
		GameObject hMainCameraObject = GameObject.Find("maincamera");
		m_hTextPoolTransform = hTextPoolObject.transform;
		m_hMainCameraTransform = hMainCameraObject.transform;

		m_bScriptInitiated = true;
	}
	
	public void OnResolutionChange()
	{
		SGTextRect.OnResolutionChange();
	}

    public void OnUpdate(float fDeltaTime)
    {
    }

	/// <summary>
	/// Before any other instance method is used, Init must be called once, since every other method
	/// works on the game object it creates.
	/// </summary>
	public class SGTextRect
    {
        private TextMesh m_hTextMesh;
		private SGGameUtils.SGGameObject m_hTextInst;
        /// <summary>
        /// Stays -1 until Init, so IsHidden returns false for a label that was never initialized.
        /// </summary>
        private int m_nState = -1;
        private int m_nTextSize = -1;
        /// <summary>
        /// Wrap width in world units; -1 turns wrapping off in SetText.
        /// </summary>
        private int m_nTextRectWidth = -1;
        /// <summary>
        /// The stored colour lets the rgb setters keep alpha and the alpha setter keep rgb; Show
        /// applies it again.
        /// </summary>
        private Color m_clrText = Color.white;
        /// <summary>
        /// Scale at a text scale of 1, which is 10 divided by the DPI factor; SetTextScale
        /// multiplies against it.
        /// </summary>
        private Vector3 m_vBaseScale = Vector3.zero;
        /// <summary>
        /// Base position set by the SetPosition methods and SetCustomDepth; the rendered position
        /// adds m_vSwipeOffset.
        /// </summary>
        private Vector3 m_vInitialPos = Vector3.zero;
		private Vector3 m_vSwipeOffset = Vector3.zero;

        private static SGGameUI GameUI;
        private static int l_nInstanceCount;
        private static SGGameUI.SGTextRect[] l_hInstanceArray;
        private const int MAX_TEXTRECT_INSTANCES = 512;
        private const int STATE_Hidden = 0;
        private const int STATE_Visible = 1;

        /// <summary>
        /// The first construction finds the SGGameUI on the core object and allocates the shared
        /// registry.
        /// </summary>
        public SGTextRect()
        {
            if (GameUI == null)
            {
                GameUI = (SGGameUI)GameObject.Find("core").GetComponent(typeof(SGGameUI));
            }

            if (l_hInstanceArray == null)
            {
                l_hInstanceArray = new SGTextRect[MAX_TEXTRECT_INSTANCES];
            }
            
            // Beyond 512 labels the object still works but is not registered, so
            // OnResolutionChange will not resize it.
            if (l_nInstanceCount < MAX_TEXTRECT_INSTANCES)
            {
                // The static registry only grows; Release does not remove the entry, and
                // OnResolutionChange skips released labels.
                l_hInstanceArray[l_nInstanceCount++] = this;
            }
            else
            {
                UnityEngine.Debug.LogError("SGTextRect - Max instances reached.");
            }
        }

        public void Release()
        {
            // Repeated calls do nothing after the first; afterwards OnResolutionChange skips this
            // label.
            if (m_hTextInst != null)
            {
                m_hTextInst.Release();
                m_hTextInst = null;
            }
        }

        public void Init(float fWorldPosX,
						 float fWorldPosY,
						 int nTextRectWidth,
						 int nRotation,
						 int nTextSize,
						 TextAnchor anchorType,
						 TextAlignment alignmentType,
                         Color clrText)
        {
            m_nState = STATE_Hidden;
            m_nTextSize = nTextSize;
            // Zero or negative widths become -1, meaning no wrapping.
            m_nTextRectWidth = (nTextRectWidth <= 0) ? (-1) : (nTextRectWidth);

            // The prefab path carries the size, e.g. size 20 loads fontmaterials/pfText20.
            m_hTextInst = GameUI.GameUtils.GameObjectHandler.CreateSGGameObjectViaResource("fontmaterials/pfText" + nTextSize);
            m_hTextMesh = (TextMesh)m_hTextInst.hGameObject.GetComponent(typeof(TextMesh));
            // Font size is the DPI factor times the text size, rounded by adding 0.5 before
            // truncating; factor 1.33 and size 20 give 26.6 + 0.5, so 27.
            m_hTextMesh.fontSize = (int)((GameUI.DeviceSpecific.SCREENDPI_FACTOR * nTextSize) + 0.5f);
            m_hTextInst.hTransform.parent = GameUI.m_hTextPoolTransform;
            
            Vector3 vWorldPos = Vector3.zero;
            vWorldPos.x = fWorldPosX;
            vWorldPos.y = fWorldPosY;
            // Depth is fixed at 3 units beyond the camera's local z.
            vWorldPos.z = GameUI.m_hMainCameraTransform.localPosition.z + 3.0f;
            m_hTextInst.hTransform.localPosition = (m_vInitialPos = vWorldPos);
            m_hTextInst.hTransform.localRotation = Quaternion.Euler(0, 0, nRotation);

            // Scale is 10 over the DPI factor, set against the enlarged font size; with factor 2
            // the font size doubles and the scale is 5.
            m_hTextInst.hTransform.localScale = (m_vBaseScale = new Vector3((10.0f / GameUI.DeviceSpecific.SCREENDPI_FACTOR), (10.0f / GameUI.DeviceSpecific.SCREENDPI_FACTOR), 1.0f));
            m_hTextInst.hRenderer.enabled = false;

            SetTextColor(clrText);

            m_hTextMesh.anchor = anchorType;
            m_hTextMesh.alignment = alignmentType;
        }

        /// <summary>
        /// Recomputes font size and base scale with the same formulas as Init; any custom scale
        /// from SetTextScale is replaced by the new base scale.
        /// </summary>
        public static void OnResolutionChange()
        {
            for (int i = 0; i < l_nInstanceCount; ++i)
            {
                // Skips released labels and labels that were constructed but never initialized.
                if (l_hInstanceArray[i].m_hTextInst == null || l_hInstanceArray[i].m_hTextMesh == null)
                {
                    continue;
                }
                l_hInstanceArray[i].m_hTextMesh.fontSize = (int)((GameUI.DeviceSpecific.SCREENDPI_FACTOR * l_hInstanceArray[i].m_nTextSize) + 0.5f);
                l_hInstanceArray[i].m_hTextInst.hTransform.localScale = l_hInstanceArray[i].m_vBaseScale = new Vector3((10.0f / GameUI.DeviceSpecific.SCREENDPI_FACTOR), (10.0f / GameUI.DeviceSpecific.SCREENDPI_FACTOR), 1.0f);
            }
        }
        
        public void Show()
        {
			// Returns early on repeated calls, so the colour is not reapplied; Hide has no such
			// check.
			if (m_nState == STATE_Visible)
			{
				return;
			}
			m_nState = STATE_Visible;
            m_hTextInst.hRenderer.enabled = true;
            SetTextColor(m_clrText);
        }

        public void Hide()
        {
            m_nState = STATE_Hidden;
            m_hTextInst.hRenderer.enabled = false;
        }

        public bool IsHidden()
        {
            return (m_nState == STATE_Hidden);
        }

        public void SetPosition(Vector3 vPos)
        {
            m_vInitialPos.x = vPos.x;
            m_vInitialPos.y = vPos.y;
            m_hTextInst.hTransform.localPosition = (m_vInitialPos + m_vSwipeOffset);
        }

        public void SetPosition(float fX, float fY)
        {
            m_vInitialPos.x = fX;
            m_vInitialPos.y = fY;
            m_hTextInst.hTransform.localPosition = (m_vInitialPos + m_vSwipeOffset);
        }

        public void SetPositionX(float fX)
        {
            m_vInitialPos.x = fX;
            m_hTextInst.hTransform.localPosition = (m_vInitialPos + m_vSwipeOffset);
        }

        public void SetPositionY(float fY)
        {
            m_vInitialPos.y = fY;
            m_hTextInst.hTransform.localPosition = (m_vInitialPos + m_vSwipeOffset);
        }

        public float GetPositionX()
        {
            // Returns the rendered position, which includes the swipe offset, not the base
            // position.
            return m_hTextInst.hTransform.localPosition.x;
        }

        public float GetPositionY()
        {
            return m_hTextInst.hTransform.localPosition.y;
        }
        
        public void SetCustomDepth(float fValue)
        {
            m_vInitialPos.z = fValue;
            m_hTextInst.hTransform.localPosition = (m_vInitialPos + m_vSwipeOffset);
        }
        
        public void SetCustomRenderLayer(int nLayerID)
        {
            m_hTextInst.hGameObject.layer = nLayerID;
        }

        public void SetTextScale(float fScale)
        {
            // Only x and y are scaled; z keeps the base scale's value of 1.
            Vector3 v = (Vector3.zero);
            v.x = (fScale * m_vBaseScale.x);
            v.y = (fScale * m_vBaseScale.y);
            v.z = (m_vBaseScale.z);
            m_hTextInst.hTransform.localScale = (v);
        }

        public void SetTextScale(Vector3 vScale)
        {
            vScale.x *= m_vBaseScale.x;
            vScale.y *= m_vBaseScale.y;
            vScale.z = (m_vBaseScale.z);
            m_hTextInst.hTransform.localScale = (vScale);
        }

		public void SetTextRotation(float fValue)
		{
			m_hTextInst.hTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, fValue);
		}
		
		public void SetSwipeOffsetX(float fX)
		{
			m_vSwipeOffset.x = fX;
            m_hTextInst.hTransform.localPosition = (m_vInitialPos + m_vSwipeOffset);
		}
		
		public void SetSwipeOffsetY(float fY)
		{
			m_vSwipeOffset.y = fY;
            m_hTextInst.hTransform.localPosition = (m_vInitialPos + m_vSwipeOffset);
		}
		
		public void SetSwipeOffset(float fX, float fY)
		{
			m_vSwipeOffset.x = fX;
			m_vSwipeOffset.y = fY;
            m_hTextInst.hTransform.localPosition = (m_vInitialPos + m_vSwipeOffset);
		}

        public void SetTextColor(Color clrText)
        {
            m_clrText.r = clrText.r;
            m_clrText.g = clrText.g;
            m_clrText.b = clrText.b;
            // Alpha is left as stored, so a fade set with SetTextAlphaColor survives colour
            // changes; Init's colour therefore starts at alpha 1.
            m_hTextInst.hRenderer.material.SetColor("_Color", m_clrText);
        }

        public void SetTextColorSingleValue(float fValue)
        {
            m_clrText.r = fValue;
            m_clrText.g = fValue;
            m_clrText.b = fValue;
            m_hTextInst.hRenderer.material.SetColor("_Color", m_clrText);
        }

        public void SetTextAlphaColor(float fValue)
        {
            m_clrText.a = Mathf.Clamp01(fValue);
            m_hTextInst.hRenderer.material.SetColor("_Color", m_clrText);
        }

        public void SetText(string sText)
        {
            if (m_nTextRectWidth <= 0)
            {
                m_hTextMesh.text = sText;
            }
            else
            {
                // Words are runs of non-space characters, counted at their first character; "  ab
                // cd " gives 2.
                int nTotalWords = 0;
                bool bIsSeparated = false;
                for (int i = 0; i < sText.Length; i++)
                {
                    if (bIsSeparated || i == 0)
                    {
                        if (sText[i] != ' ')
                        {
                            nTotalWords++;
                        }
                    }
                    bIsSeparated = (sText[i] == ' ');
                }

                // Zero or one word cannot be wrapped, so the text is used as given.
                if (nTotalWords <= 1)
                {
                    m_hTextMesh.text = sText;
                }
                else
                {
                    string[] sWordArray = new string[nTotalWords];
                    int nWordIndex = 0;
                    string sCurWord = "";
                    for (int i = 0; i < sText.Length; i++)
                    {
                        if (sText[i] != ' ')
                        {
                            sCurWord += sText[i];
                        }
                        else if (sCurWord.Length > 0)
                        {
                            // Only non-empty words are stored, so consecutive spaces are skipped.
                            sWordArray[nWordIndex++] = sCurWord;
                            sCurWord = "";
                        }

                        // At the last character the pending word is stored, unless a trailing
                        // space already stored it and nWordIndex equals nTotalWords.
                        if (i == (sText.Length - 1) && nWordIndex < nTotalWords)
                        {
                            sWordArray[nWordIndex++] = sCurWord;
                            sCurWord = "";
                        }
                    }

                    // Greedy wrap: each word is tried on the current line by setting the mesh text
                    // and measuring its rendered width over the whole candidate text; if that
                    // exceeds m_nTextRectWidth, the word starts a new line. A single word wider
                    // than the limit still sits alone on its line.
                    string sRebuiltTextFinal = sWordArray[0];
                    for (int i = 1; i < nTotalWords; i++)
                    {
                        // The mesh text is set here only for measuring; the final text is written
                        // after the loop.
                        m_hTextMesh.text = sRebuiltTextFinal + " " + sWordArray[i];
                        if (GetTextWorldWidth() > m_nTextRectWidth)
                        {
                            sRebuiltTextFinal = sRebuiltTextFinal + '\n' + sWordArray[i];
                        }
                        else
                        {
                            sRebuiltTextFinal = sRebuiltTextFinal + ' ' + sWordArray[i];
                        }
                    }
                    m_hTextMesh.text = sRebuiltTextFinal;
                }
            }
        }

        public float GetTextWorldWidth()
        {
            // Width of the renderer's world-space bounds, which SetText compares against the wrap
            // width.
            return (m_hTextInst.hRenderer.bounds.max.x - m_hTextInst.hRenderer.bounds.min.x);
        }
        
        public float GetTextWorldHeight()
        {
            return (m_hTextInst.hRenderer.bounds.max.y - m_hTextInst.hRenderer.bounds.min.y);
        }

        public void GetTextBoundingRect(ref Rect hRect)
        {
            // The rect's origin is the bounds' minimum corner in world space, not the transform
            // position.
            hRect.x = m_hTextInst.hRenderer.bounds.min.x;
            hRect.y = m_hTextInst.hRenderer.bounds.min.y;
            hRect.width = GetTextWorldWidth();
            hRect.height = GetTextWorldHeight();
        }
    }
}
