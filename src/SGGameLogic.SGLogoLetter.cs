/*
 * Runs one logo letter, made of m_nPartCount parts, through states 0 to 3. In state 0, Update
 * casts a ray from the pointer against the part colliders each frame. Hovering over a part fades
 * in its blur overlay. A fresh tap reveals the part, moves its collider to layer 2 and starts that
 * part's own timer. Once every part is revealed and each timer reaches 2 seconds, the letter goes
 * to state 1 and stays there. State 2 plays the parent outro and fades the letter out, and state 3
 * hides it and stops Update.
 */
using UnityEngine;

/* ==================================================== */
/* SGLogoLetter class																	*/
/* ==================================================== */
public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGLogoLetter
	{
		/// <summary>
		/// Sets up the entry values of a state, then stores the state and zeroes its timer; values
		/// outside 0 to 3 are stored with no setup. State 0 rewinds the parent and every part to
		/// key 0 of their animations. It puts colliders back on layer 0 so the ray can find them,
		/// and shows the blur overlays at alpha 0. Part renderers are enabled later, one per tap,
		/// in Update.
		/// </summary>
		public void GotoState(int nState)
		{
			switch(nState)
			{
			case 0:
				m_nCurrentPartsInAnimation = 0;
				m_bTouchReleaseRequired = false;
				m_nNewLetterFoundFrameIndex = -1;
				// m_hCurrentTransitionData is scratch shared by the parent and all parts, so its z
				// has to be overwritten after each ApplyValuesBasedOnKey and before the copy into
				// a transform.
				m_hParentAnimation.ApplyValuesBasedOnKey(0, m_hCurrentTransitionData);
				m_hCurrentTransitionData.vPosition.z = m_hParent.hTransitionData.vPosition.z; // Persist depth layer
				m_hParent.hTransform.localScale = m_hCurrentTransitionData.vScale;
				m_hParent.hTransform.localPosition = m_hCurrentTransitionData.vPosition;

				for(int i = 0; i < m_nPartCount ; i ++){
					m_hPartTransitionAnimTimeArray[i] = 0.0f;
					m_hPartAnimationArray[i].ApplyValuesBasedOnKey(0, m_hCurrentTransitionData);
					m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z; // Persist depth layer
					m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
					m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
					m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;
					m_hColliderArray[i].hGameObject.layer = 0;
					m_hBlurPartArray[i].hRenderer.enabled = true;
					m_hBlurPartAlphaArray[i] = 0.0f;
					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBlurPartArray[i], 0.0f);
				}
				break;

			case 1:
				for(int i = 0; i < m_nPartCount ; i ++){
					m_hBlurPartArray[i].hRenderer.enabled = false;
				}
				break;

			case 2:
				m_hBlurNode.hRenderer.enabled = true;
				GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBlurNode, 0.0f);
				break;

			// Layer 2 is Unity's Ignore Raycast layer, so once this runs no part of the letter can
			// be hit.
			case 3:
				m_hBlurNode.hRenderer.enabled = false;

				for(int i = 0; i < m_nPartCount ; i ++){
					m_hPartArray[i].hRenderer.enabled = false;
					m_hBlurPartArray[i].hRenderer.enabled = false;
					m_hColliderArray[i].hGameObject.layer = 2;	
				}
				break;
			}

			m_nState = nState;
			m_fStateTime = 0.0f;
		}

		public int GetCurrentState()
		{
			return m_nState;
		}

		/// <summary>
		/// State 0 completes only when every part has been tapped and every part timer is at least
		/// 2.0, which is 2 seconds after the last tap. State 2 completes once its timer passes
		/// OUTRO_ANIM_TOTALTIME. States 1 and 3, and any other value, never complete.
		/// </summary>
		public bool IsCurrentStateComplete()
		{
			bool bComplete = false;

			switch(m_nState)
			{
			case 0:
				if(m_nCurrentPartsInAnimation == m_nPartCount)
				{	
					bool bPartTimeOut = true;
					
					for(int i = 0; i < m_nPartCount ; i++){
						if(m_hPartTransitionAnimTimeArray[i] < 2.0f)
						{
							bPartTimeOut = false;
							break;
						}
					}

					bComplete = bPartTimeOut;
				}
				break;

			case 1:
				break;

			case 2:
				bComplete = m_fStateTime > OUTRO_ANIM_TOTALTIME;
				break;
			}

			return bComplete;
		}

		public bool IsNoPartsVisible()
		{
			return m_nCurrentPartsInAnimation == 0;
		}

		public bool IsAllPartsVisible()
		{
			return m_nCurrentPartsInAnimation == m_nPartCount;
		}

		/// <summary>
		/// True only if the last state-0 ray hit any collider at all. Update clears it first, so it
		/// reads false in states 1 and 2.
		/// </summary>
		public bool IsMouseOverInProgress()
		{
			return m_bLastFrameHitDetected;
		}

		/// <summary>
		/// GotoState(0) stores -1, so no frame matches until the first tap reveals a part.
		/// </summary>
		public bool IsNewLetterFoundInCurrentFrame()
		{
			return m_nNewLetterFoundFrameIndex == Time.frameCount;
		}

		public void Update(float fDeltaTime)
		{
			float fMousePosX, fMousePosY;
			bool bMouseDown, bRayCastHitResult;
			int i;
			float fBlurPartAlpha, fParentAlpha;

			// Returning before the timer advances leaves m_fStateTime and the hover flag frozen at
			// their last values.
			if(m_nState == 3){
				return;
			}

			m_fStateTime += fDeltaTime;
			m_bLastFrameHitDetected = false;

			switch(m_nState)
			{
			case 0:
				fMousePosX = GameLogic.ConvertNormScreenPosXToWorldPosX(Input.mousePosition.x / DeviceSpecific.SCREENWIDTH);
				fMousePosY = GameLogic.ConvertNormScreenPosYToWorldPosY(Input.mousePosition.y / DeviceSpecific.SCREENHEIGHT);

				m_hLogoLetterRay.origin = new Vector3(fMousePosX, fMousePosY, -100);

				bMouseDown = false;

				// bMouseDown is true only on the first frame of a touch, and
				// m_bTouchReleaseRequired blocks it until release, so one touch reveals at most
				// one part.
				if(GameUtils.InputHandler.IsTouchInProgress())
				{
					if(!m_bTouchReleaseRequired){
						bMouseDown = true;
					}
					m_bTouchReleaseRequired = true;
				}
				else
				{
					m_bTouchReleaseRequired = false;
				}

				bRayCastHitResult = m_bLastFrameHitDetected = Physics.Raycast(m_hLogoLetterRay, out m_hLogoLetterHit);

				for(i = 0; i < m_nPartCount ; i ++){
					if(bRayCastHitResult && m_hColliderArray[i].hGameObject == m_hLogoLetterHit.collider.gameObject){
						if(bMouseDown){
							++ m_nCurrentPartsInAnimation;

							// Avoids two parts from final collection animation, touching SGRaaKey, to trigger at the same time
							m_nNewLetterFoundFrameIndex = Time.frameCount;

							m_hPartArray[i].hRenderer.enabled = true;
							m_hColliderArray[i].hGameObject.layer = 2;
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], 0.0f);
						}
						else
						{
							// Hovering raises the overlay by 4 per second, capped at 0.5, so it
							// peaks 0.125 s after starting from 0. With no hover it falls by 0.5
							// per second, taking 1 s to go from 0.5 back to 0.
							m_hBlurPartAlphaArray[i] += fDeltaTime * 4.0f;
							m_hBlurPartAlphaArray[i] = Mathf.Min(m_hBlurPartAlphaArray[i], 0.5f);
							GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBlurPartArray[i], m_hBlurPartAlphaArray[i]); 
						}
					}
					else
					{
						m_hBlurPartAlphaArray[i] -= fDeltaTime * 0.5f;
						m_hBlurPartAlphaArray[i] = Mathf.Max(m_hBlurPartAlphaArray[i], 0.0f);
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBlurPartArray[i], m_hBlurPartAlphaArray[i]); 
					}
				}

				// Only revealed parts, which are off layer 0, advance their timer. The tap frame
				// already counts, so a part tapped this frame gets part alpha fDeltaTime / 2 at
				// once.
				for(i = 0; i < m_nPartCount ; i ++){
					if(m_hColliderArray[i].hGameObject.layer == 0){
						continue;
					}

					m_hPartTransitionAnimTimeArray[i] += fDeltaTime;
					m_hPartAnimationArray[i].ApplyValues(m_hPartTransitionAnimTimeArray[i], m_hCurrentTransitionData);
					m_hCurrentTransitionData.vPosition.z = m_hPartArray[i].hTransitionData.vPosition.z; // Persist depth layer
					m_hPartArray[i].hTransform.localScale = m_hCurrentTransitionData.vScale;
					m_hPartArray[i].hTransform.localPosition = m_hCurrentTransitionData.vPosition;
					m_hPartArray[i].hTransform.localRotation = m_hCurrentTransitionData.qRotation;

					if(m_hPartTransitionAnimTimeArray[i] < 2.0f)
					{
						float fPartAlpha = Mathf.Clamp01(m_hPartTransitionAnimTimeArray[i] / 2.0f);
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], fPartAlpha);

						// In the first 0.5 s, the decay in the first loop also applies, so the
						// overlay nets +1.5 per second up to 1.0. After that it falls linearly
						// from 1 at 0.5 s to 0 at 2.0 s, for example 0.5 at 1.25 s.
						if(m_hPartTransitionAnimTimeArray[i] < 0.5f)
						{
							m_hBlurPartAlphaArray[i] += fDeltaTime * 2.0f;
							m_hBlurPartAlphaArray[i] = Mathf.Min(m_hBlurPartAlphaArray[i], 1.0f);
						}
						else
						{
							m_hBlurPartAlphaArray[i] = 1.0f - Mathf.Clamp01((m_hPartTransitionAnimTimeArray[i] - 0.5f) / 1.5f);
						}
						
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBlurPartArray[i], m_hBlurPartAlphaArray[i]);
					}
				}

				if(IsCurrentStateComplete()){
					GotoState(1);
				}
				break;

			case 1:
				break;

			case 2:
				m_hParentAnimation.ApplyValues(m_fStateTime, m_hCurrentTransitionData);
				m_hCurrentTransitionData.vPosition.z = m_hParent.hTransitionData.vPosition.z; // Persist depth layer
				m_hParent.hTransform.localScale = m_hCurrentTransitionData.vScale;
				m_hParent.hTransform.localPosition = m_hCurrentTransitionData.vPosition;

				// Parts fade over OUTRO_ANIM_TOTALTIME. The blur node rises over 0.5 s, then falls
				// over 2.8333333 s and reaches 0 at 3.8333333 s: 0.5 at 0.25 s, about 0.47 at 2.0
				// s. After that no alpha is written, while the parent animation keeps running.
				if(m_fStateTime < 3.8333333f)
				{
					fParentAlpha = 1.0f - Mathf.Clamp01(m_fStateTime / OUTRO_ANIM_TOTALTIME);

					for(i = 0; i < m_nPartCount ; i ++){
						GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hPartArray[i], fParentAlpha);
					}

					fBlurPartAlpha = 0.0f;

					if(m_fStateTime < 0.5f)
					{
						fBlurPartAlpha = Mathf.Clamp01(m_fStateTime / 0.5f);
					}
					else
					{
						fBlurPartAlpha = 1.0f - Mathf.Clamp01((m_fStateTime - 0.5f) / 2.8333333f);
					}

					GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hBlurNode, fBlurPartAlpha);
				}
				break;
			}
		}
	}
}
