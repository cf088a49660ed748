/*
 * Drives pooled sprite effects, a key-object emitter that spawns them on timers, and a
 * two-instance looping audio player. SGEffect.Spawn picks per-ID timings, size and atlas UV cell
 * and pushes them through SetupBatchData to the batch slot that m_hInst names. Update then
 * advances that effect's clock each frame, fades alpha in and out, applies ID-specific drift or
 * growth, uploads the transform and resets the effect once its lifetime passes. SGKeyEffects runs
 * two timers off its caller's object position and asks the game logic's effect handler to spawn
 * effects. SGSeamlessAudio owns two user audio instances loaded with the same clip and routes
 * play, pitch and volume to the one marked master.
 */
using UnityEngine;

/** Main logic class **/
public partial class SGGameLogic : MonoBehaviour
{
	#region Nested Classes

	/** Effect handler **/
	public partial class SGEffect
	{
		/// <summary>
		/// Configures a pooled effect by ID: timings, base alpha, sprite size, UV cell, initial
		/// alpha and colour. The current time is reset to 0 so Update restarts the fade timeline.
		/// An ID outside 0 to 40 changes nothing except the scale factor and the base alpha.
		/// </summary>
		public void Spawn(int nID, float fX, float fY, float fScaleFactor, float fAlpha)
		{
			// Stored before the switch because SetupBatchData multiplies the sprite size by it;
			// e.g. a factor of 0.5 turns case 0's 128 by 128 into 64 by 64.
			m_fCurrentScaleFactor	=	fScaleFactor;
			// Each case sets the same six timing fields and makes one SetupBatchData call;
			// fade-in, fade-out and total time define the alpha envelope Update follows. For case
			// 0, alpha ramps up over 0.15 s and fade-out starts at 0.6 - 0.45 = 0.15 s, so there
			// is no hold phase.
			switch (nID)
			{
			case 0:	// Start spark
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.15f;
					m_fFadeOutTime		= 0.45f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 0.6f;

					// Only this case shifts the sprite 32 units above the given Y; case 4 uses the
					// same size and UV cell without the shift.
					SetupBatchData(fX, fY + 32.0f, false, 128.0f, 128.0f, 0.0625f, 0.0625f, 0.46875f, 0.890625f, 0.0f, 1.0f);
				}
				break;

			case 1:	// Walker dust spawn
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.0f;
					m_fFadeOutTime		= 0.2f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 0.3f;

					// Random.Range with int bounds excludes the maximum, so nType is 0 to 8 and
					// the U offset steps by 0.03125, from 0.71875 up to 0.96875 for nType 8.
					int		nType	= UnityEngine.Random.Range(0, 9);
					// Starts at alpha 1 with zero fade-in, so Update skips the fade-in branch and
					// leaves alpha at 1 until fade-out begins at 0.3 - 0.2 = 0.1 s.
					SetupBatchData(fX, fY, true, 16.0f, 16.0f, 0.015625f, 0.015625f, 0.71875f + nType * 0.03125f, 0.75f, 1.0f, 1.0f);
				}
				break;

			case 2:	// Walker fade spawn
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 0.5f;
					m_fFadeInTime		= 0.1f;
					m_fFadeOutTime		= 0.9f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 1.0f;

					SetupBatchData(fX, fY, true, 80.0f, 80.0f, 0.078125f, 0.078125f, 0.53125f, 0.6875f, 0.0f, 1.0f);
				}
				break;

			case 3:	// Walker dust stay
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.2f;
					m_fFadeOutTime		= 0.2f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 0.6f;

					// Same cell picker as case 1, but alpha starts at 0 and fades in; with 0.2 s
					// in, 0.2 s out and a 0.6 s life, Update holds the last fade-in alpha from 0.2
					// s to 0.4 s.
					int		nType	= UnityEngine.Random.Range(0, 9);
					SetupBatchData(fX, fY, true, 16.0f, 16.0f, 0.015625f, 0.015625f, 0.71875f + nType * 0.03125f, 0.75f, 0.0f, 1.0f);
				}
				break;

			case 4:	// Sunglow start burst
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 0.5f;
					m_fFadeInTime		= 0.15f;
					m_fFadeOutTime		= 0.45f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 0.6f;

					SetupBatchData(fX, fY, false, 128.0f, 128.0f, 0.0625f, 0.0625f, 0.46875f, 0.890625f, 0.0f, 1.0f);
				}
				break;

			case 5:	// Blank shield spawn
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.3f;
					m_fFadeOutTime		= 1.2f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 1.5f;

					SetupBatchData(fX, fY, false, 80.0f, 80.0f, 0.078125f, 0.078125f, 0.25f, 0.671875f, 0.0f, 1.0f);
				}
				break;

			case 6:
			case 7:
			case 8:
			case 9:	// Plant leaf dust
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 0.3f;
					m_fFadeInTime		= 0.2f;
					m_fFadeOutTime		= 0.5f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 0.7f;

					// IDs 6 to 9 map to cells 0 to 3, stepping U by 0.0625; e.g. ID 8 gives nType
					// 2 and a U offset of 0.125.
					int		nType	= nID - 6;
					SetupBatchData(fX, fY, true, 96.0f, 128.0f, 0.046875f, 0.0625f, nType * 0.0625f, 0.6875f, 0.0f, 1.0f);
				}
				break;

			case 10:
			case 11:
			case 12:
			case 13:	// Vine leaf dust
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.2f;
					m_fFadeOutTime		= 0.4f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 0.6f;

					// Uses the same four cells as IDs 6 to 9 at 1.2 times the size: 115.2 by 153.6
					// against 96 by 128.
					int		nType	= nID - 10;
					SetupBatchData(fX, fY, false, 115.20f, 153.6f, 0.046875f, 0.0625f, nType * 0.0625f, 0.6875f, 0.0f, 1.0f);
				}
				break;

			case 14:	// Smoke Start (Ignite smoke)
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.0f;
					m_fFadeOutTime		= 0.5f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 0.5f;

					// Shares size and cell with case 15 but starts fully visible with no fade-in,
					// so only the 0.5 s fade-out plays.
					SetupBatchData(fX, fY, false, 160.0f, 160.0f, 0.078125f, 0.078125f, 0.25f, 0.671875f, 1.0f, 1.0f);
				}
				break;

			case 15:	// Smoke End
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.1f;
					m_fFadeOutTime		= 0.4f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 0.5f;

					SetupBatchData(fX, fY, false, 160.0f, 160.0f, 0.078125f, 0.078125f, 0.25f, 0.671875f, 0.0f, 1.0f);
				}
				break;

			case 16:	// Friendly fire fade burst
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 0.5f;
					m_fFadeInTime		= 0.1f;
					m_fFadeOutTime		= 0.4f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 0.5f;

					SetupBatchData(fX, fY, false, 128.0f, 128.0f, 0.0625f, 0.0625f, 0.46875f, 0.890625f, 0.0f, 1.0f);
				}
				break;

			case 17:	// Clock decal 1
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 0.3f;
					m_fFadeInTime		= 0.2f;
					m_fFadeOutTime		= 1.3f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 1.5f;

					SetupBatchData(fX, fY, true, 128.0f, 352.0f, 0.0625f, 0.171875f, 0.34375f, 0.578125f, 0.0f, 1.0f);
				}
				break;

			case 18:	// Clock decal 2
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.5f;
					m_fFadeOutTime		= 2.0f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 4.0f;

					// Here and in cases 19 and 27 the last argument is 0, where most cases pass 1;
					// it goes to UpdateBatchColorDataSingleValue as the colour value.
					SetupBatchData(fX, fY, true, 112.0f, 152.0f, 0.09375f, 0.125f, 0.421875f, 0.625f, 0.0f, 0.0f);
				}
				break;

			case 19:	// Clock decal 3
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.5f;
					m_fFadeOutTime		= 2.0f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 4.0f;

					SetupBatchData(fX, fY, true, 80.0f, 216.0f, 0.0625f, 0.171875f, 0.34375f, 0.578125f, 0.0f, 0.0f);
				}
				break;

			case 20:
			case 21:
			case 22:	// Pickup Get Generic
				{
					// Float Random.Range includes both ends, so fExtraLength is 0 to 0.8 and
					// lengthens fade-out and lifetime equally. Fade-out therefore always starts at
					// 0.4 s, exactly when fade-in ends, leaving no hold phase.
					float	fExtraLength	= UnityEngine.Random.Range(0.0f, 0.8f);
					m_nEffectID			= nID;
					m_fBaseAlpha		= 0.5f;
					m_fFadeInTime		= 0.4f;
					m_fFadeOutTime		= 0.6f + fExtraLength;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 1.0f + fExtraLength;

					// The ID picks one of three fixed cells; case 26 uses the same three cells but
					// picks one at random.
					int		nSubIndex		= nID - 20;
					switch (nSubIndex)
					{
					case 0:
						SetupBatchData(fX, fY, true, 96.0f, 80.0f, 0.09375f, 0.078125f, 0.515625f, 0.59375f, 0.0f, 1.0f);
						break;

					case 1:
						SetupBatchData(fX, fY, true, 112.0f, 96.0f, 0.109375f, 0.09375f, 0.71875f, 0.640625f, 0.0f, 1.0f);
						break;

					case 2:
						SetupBatchData(fX, fY, true, 96.0f, 96.0f, 0.09375f, 0.09375f, 0.828125f, 0.640625f, 0.0f, 1.0f);
						break;
					}
				}
				break;

			case 23:	// Ammo Pickup
				{
					// Fade-out equals the whole lifetime (both are 1 + extra) and there is no
					// fade-in, so alpha falls linearly from 1 at spawn to 0 at the end.
					float	fExtraLength	= UnityEngine.Random.Range(0.0f, 1.0f);
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.0f;
					m_fFadeOutTime		= 1.0f + fExtraLength;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 1.0f + fExtraLength;

					int		nType	= UnityEngine.Random.Range(0, 9);
					SetupBatchData(fX, fY, true, 16.0f, 16.0f, 0.015625f, 0.015625f, 0.71875f + nType * 0.03125f, 0.75f, 1.0f, 1.0f);
				}
				break;

			case 24:	// Rolling Pickup
				{
					// Lifetime is 2 to 3 s, but fade-out always begins at lifetime minus (0.5 +
					// extra) = 0.5 s, right after the 0.5 s fade-in.
					float	fExtraLength	= UnityEngine.Random.Range(1.0f, 2.0f);
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.5f;
					m_fFadeOutTime		= 0.5f + fExtraLength;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 1.0f + fExtraLength;

					// Range(0, 7) yields 0 to 6. Values 0 to 3 pick a 32-unit cell; 4 to 6 reuse
					// the same U steps on a 16-unit cell at V 0.84375, so e.g. nType 5 gives U
					// 0.265625.
					int		nType	= UnityEngine.Random.Range(0, 7);
					if (nType < 4)
					{
						SetupBatchData(fX, fY, true, 32.0f, 32.0f, 0.03125f, 0.03125f, 0.234375f + nType * 0.03125f, 0.859375f, 0.0f, 1.0f);
					}
					else
					{
						SetupBatchData(fX, fY, true, 16.0f, 16.0f, 0.015625f, 0.015625f, 0.234375f + (nType - 4) * 0.03125f, 0.84375f, 0.0f, 1.0f);
					}
				}
				break;

			case 25:	// Extra Pickup
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 0.3f;
					m_fFadeInTime		= 0.2f;
					m_fFadeOutTime		= 0.5f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 0.7f;

					// Random.value lies in 0 to 1, so the two looks come up about equally often.
					if (UnityEngine.Random.value > 0.5f)
					{
						SetupBatchData(fX, fY, true, 48.0f, 48.0f, 0.046875f, 0.046875f, 0.53125f, 0.828125f, 0.0f, 1.0f);
					}
					else
					{
						SetupBatchData(fX, fY, true, 64.0f, 64.0f, 0.0625f, 0.0625f, 0.625f, 0.53125f, 0.0f, 1.0f);
					}
				}
				break;

			case 26:	// Chip Pickup
				{
					// Like cases 20 to 22 but shorter: the extra 0 to 0.6 s is added to both
					// fade-out and lifetime, so fade-out always starts at 0.2 s, when fade-in
					// ends.
					float	fExtraLength	= UnityEngine.Random.Range(0.0f, 0.6f);
					m_nEffectID			= nID;
					m_fBaseAlpha		= 0.5f;
					m_fFadeInTime		= 0.2f;
					m_fFadeOutTime		= 0.5f + fExtraLength;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 0.7f + fExtraLength;

					int		nSubIndex		= UnityEngine.Random.Range(0, 3);
					switch (nSubIndex)
					{
					case 0:
						SetupBatchData(fX, fY, true, 96.0f, 80.0f, 0.09375f, 0.078125f, 0.515625f, 0.59375f, 0.0f, 1.0f);
						break;

					case 1:
						SetupBatchData(fX, fY, true, 112.0f, 96.0f, 0.109375f, 0.09375f, 0.71875f, 0.640625f, 0.0f, 1.0f);
						break;

					case 2:
						SetupBatchData(fX, fY, true, 96.0f, 96.0f, 0.09375f, 0.09375f, 0.828125f, 0.640625f, 0.0f, 1.0f);
						break;
					}
				}
				break;

			case 27:	// Block Destroy Multi
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.15f;
					m_fFadeOutTime		= 0.15f;
					m_fCurrentTime		= 0.0f;
					// With 0.15 s fade-in, 0.15 s fade-out and a 0.6 s life, alpha holds from 0.15
					// s to 0.45 s.
					m_fTotalLifeTime	= 0.6f;

					SetupBatchData(fX, fY, false, 128.0f, 128.0f, 0.0625f, 0.0625f, 0.46875f, 0.890625f, 0.0f, 0.0f);
				}
				break;

			case 28:	// Boss death start
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.1f;
					m_fFadeOutTime		= 1.9f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 2.0f;

					SetupBatchData(fX, fY, false, 72.0f, 72.0f, 0.046875f, 0.046875f, 0.640625f, 0.90625f, 0.0f, 1.0f);
				}
				break;

			case 29:
			case 30:
			case 31:
			case 32:
			case 33:
			case 34:
			case 35:
			case 36:
			case 37:	// Boss death burst (various) // Credits star
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.1f;
					m_fFadeOutTime		= 1.9f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 2.0f;

					// The offset from SGEffectHandler.EFFECTID_BOXCODE_01 chooses the cell, moving
					// U by 0.0625 per ID; all nine IDs share one timing.
					int		nType	= nID - SGEffectHandler.EFFECTID_BOXCODE_01;
					SetupBatchData(fX, fY, false, 64.0f, 64.0f, 0.0625f, 0.0625f, 0.421875f + nType * 0.0625f, 0.015625f, 0.0f, 1.0f);
				}
				break;

			case 38:	// Spore Container
				{
					m_nEffectID			= nID;
					m_fBaseAlpha		= 1.0f;
					m_fFadeInTime		= 0.2f;
					m_fFadeOutTime		= 0.8f;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 1.0f;

					SetupBatchData(fX, fY, false, 128.0f, 128.0f, 0.0625f, 0.0625f, 0.46875f, 0.890625f, 0.0f, 1.0f);
				}
				break;


			case 39:	// Ammo pickup D
				{
					float	fExtraLength	= UnityEngine.Random.Range(0.0f, 0.8f);
					m_nEffectID			= nID;
					m_fBaseAlpha		= 0.5f;
					m_fFadeInTime		= 0.4f;
					m_fFadeOutTime		= 0.6f + fExtraLength;
					m_fCurrentTime		= 0.0f;
					m_fTotalLifeTime	= 1.0f + fExtraLength;

					// Same size and cell as case 20, with a colour value of 0.2 instead of 1.
					SetupBatchData(fX, fY, true, 96.0f, 80.0f, 0.09375f, 0.078125f, 0.515625f, 0.59375f, 0.0f, 0.2f);
				}
				break;

			case 40:	// Ammo pickup D burst (with tint)
				{
					float	fExtraLength	= UnityEngine.Random.Range(0.0f, 1.0f);
					m_nEffectID			= nID;
					m_fBaseAlpha		= 0.6f;
					m_fFadeInTime		= 0.7f;
					m_fFadeOutTime		= 0.4f;
					m_fCurrentTime		= 0.0f;
					// Fade-in of 0.7 and fade-out of 0.4 are fixed while lifetime is 2 to 3 s, so
					// alpha holds from 0.7 s to lifetime minus 0.4; e.g. a lifetime of 2.5 holds
					// from 0.7 to 2.1 s.
					m_fTotalLifeTime	= 2.0f + fExtraLength;

					// The fixed tint is scaled component-wise by a random 0.5 to 1, then sent
					// through the Color overload of SetupBatchData.
					Color	clrTint	= new Color(0.49411765f, 0.023529412f, 0.13725491f) * UnityEngine.Random.Range(0.5f, 1.0f);
					SetupBatchData(fX, fY, false, 96.0f, 80.0f, 0.09375f, 0.078125f, 0.515625f, 0.59375f, 0.0f, clrTint);
				}
				break;
			}

			// Runs after the switch, so every ID, known or not, gets fAlpha folded into the base
			// alpha. The batch alpha SetupBatchData already wrote does not include it until Update
			// rewrites alpha in a fade phase.
			m_fBaseAlpha		*= fAlpha;
		}
		/// <summary>
		/// Shared tail of every Spawn case. It stores the starting alpha, writes position and
		/// scaled size into both the live transition data and the initial-scale copy Update grows
		/// from, then pushes colour, alpha, UV cell and transition data to the batch slot. It must
		/// run after m_fBaseAlpha and m_fCurrentScaleFactor are set, since it reads both.
		/// </summary>
		private void SetupBatchData(float fX, float fY, bool bPrecalcScale, float fScaleX, float fScaleY, float fTilingX, float fTilingY, float fUVOffsetX, float fUVOffsetY,
			float fInitialAlpha, float fColorValue)
		{
			m_fCurrentAlpha			= fInitialAlpha;
			m_hInst.hTransitionData.vPosition.x		= fX;
			m_hInst.hTransitionData.vPosition.y		= fY;
			m_hInst.vTransitionInitialScale.x		= m_hInst.hTransitionData.vScale.x = fScaleX * m_fCurrentScaleFactor;
			m_hInst.vTransitionInitialScale.y		= m_hInst.hTransitionData.vScale.y = fScaleY * m_fCurrentScaleFactor;
			GameUtils.BatchHandler.UpdateBatchColorDataSingleValue(m_hInst.nBatchID, m_hInst.nBatchIndex, fColorValue);
			GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fBaseAlpha * m_fCurrentAlpha);
			GameUtils.BatchHandler.UpdateBatchUVData(m_hInst.nBatchID, m_hInst.nBatchIndex, fTilingX, fTilingY, fUVOffsetX, fUVOffsetY);
			GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hInst.nBatchID, m_hInst.nBatchIndex, bPrecalcScale, m_hInst.hTransitionData);
		}
		/// <summary>
		/// Identical to the float overload except that colour goes to UpdateBatchColorData as a
		/// full Color; only case 40 uses it.
		/// </summary>
		private void SetupBatchData(float fX, float fY, bool bPrecalcScale, float fScaleX, float fScaleY, float fTilingX, float fTilingY, float fUVOffsetX, float fUVOffsetY,
			float fInitialAlpha, Color clr)
		{
			m_fCurrentAlpha			= fInitialAlpha;
			m_hInst.hTransitionData.vPosition.x		= fX;
			m_hInst.hTransitionData.vPosition.y		= fY;
			m_hInst.vTransitionInitialScale.x		= m_hInst.hTransitionData.vScale.x = fScaleX * m_fCurrentScaleFactor;
			m_hInst.vTransitionInitialScale.y		= m_hInst.hTransitionData.vScale.y = fScaleY * m_fCurrentScaleFactor;
			GameUtils.BatchHandler.UpdateBatchColorData(m_hInst.nBatchID, m_hInst.nBatchIndex, clr);
			GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fBaseAlpha * m_fCurrentAlpha);
			GameUtils.BatchHandler.UpdateBatchUVData(m_hInst.nBatchID, m_hInst.nBatchIndex, fTilingX, fTilingY, fUVOffsetX, fUVOffsetY);
			GameUtils.BatchHandler.UpdateBatchPrecalcData(m_hInst.nBatchID, m_hInst.nBatchIndex, bPrecalcScale, m_hInst.hTransitionData);
		}

//-----------------------------------------------------------------------

		public void ApplyEffectTypeAlpha(int nID, float fValue)
		{
			// Acts only when this effect's current ID equals nID, so a caller can target one kind
			// of effect. The value also gates Update, which ends the effect once it drops under
			// 0.05.
			if (m_nEffectID == nID)
			{
				m_fEffectTypeAlpha		= fValue;
				// Writes alpha at once rather than waiting for Update, which would not rewrite it
				// during a hold phase.
				GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fBaseAlpha * m_fCurrentAlpha * m_fEffectTypeAlpha);
			}
		}

//-----------------------------------------------------------------------

		public void Update(float fDeltaTime, float fDeltaScrollOffset)
		{
			// Inactive pool slots do no work; IsActive is checked before the clock advances.
			if (!IsActive())
			{
				return;
			}
			// Update current lifetime
			m_fCurrentTime	+= fDeltaTime;
			// Progress is clamped to 0 to 1 and drives the growth formulas below; e.g. 0.3 s into
			// a 0.6 s effect gives 0.5.
			float	fProgress		= Mathf.Clamp01(m_fCurrentTime / m_fTotalLifeTime);

			// Outside room transitions, the effect follows world scrolling by adding the scroll
			// delta to x.
			if (!GameLogic.IsRoomTransitionInProgress())
			{
				m_hInst.hTransitionData.vPosition.x += fDeltaScrollOffset;
			}

			// Check fades
			if (m_fCurrentTime <= m_fFadeInTime)
			{
				// Fade-in wins when both windows overlap because it is tested first. Between the
				// end of fade-in and the start of fade-out neither branch runs, so the last alpha
				// written stays. For case 0 at 0.075 s: 0.075 / 0.15 = 0.5.
				m_fCurrentAlpha		= Mathf.Clamp01(m_fCurrentTime / m_fFadeInTime);
				GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fBaseAlpha * m_fCurrentAlpha * m_fEffectTypeAlpha);
			}
			else if (m_fCurrentTime >= (m_fTotalLifeTime - m_fFadeOutTime))
			{
				// Measured from the fade-out start; case 0 at 0.3 s gives (0.3 - 0.15) / 0.45 =
				// 0.333, so alpha is 0.667. The clamp holds alpha at 0 past the end, and both
				// branches also multiply by m_fEffectTypeAlpha.
				m_fCurrentAlpha		= 1.0f - Mathf.Clamp01((m_fCurrentTime - (m_fTotalLifeTime - m_fFadeOutTime)) / m_fFadeOutTime);
				GameUtils.BatchHandler.UpdateBatchAlphaColor(m_hInst.nBatchID, m_hInst.nBatchIndex, m_fBaseAlpha * m_fCurrentAlpha * m_fEffectTypeAlpha);
			}

			// Effect specific animations
			switch (m_nEffectID)
			{
			case 0:	// Start Spark
				{
					// Growth cases share one form: the spawn scale times (1 + progress times a
					// per-ID rate) times the scale factor. With factor 1, case 0 at progress 0.5
					// gives 128 times 1.3 = 166.4.
					float	fScaleDelta		= (1.0f + fProgress * 0.6f) * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x * fScaleDelta;
					m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y * fScaleDelta;
				}
				break;

			case 1:	// Walker Dust Spawn
				{
					// Drift cases move y by speed times delta time, so motion does not depend on
					// frame rate; here 32 units per second at factor 1.
					m_hInst.hTransitionData.vPosition.y	+=	fDeltaTime * 32.0f * m_fCurrentScaleFactor;
				}
				break;

			case 2:	// Walker Fade Spawn
				{
					m_hInst.hTransitionData.vPosition.y += fDeltaTime * 8.0f * m_fCurrentScaleFactor;
				}
				break;

			case 3:	// Walker dust stay
				{
					m_hInst.hTransitionData.vPosition.y	+=	fDeltaTime * 64.0f * m_fCurrentScaleFactor;
				}
				break;

			case 4:	// Sunglow Start Burst
				{
					float	fScaleDelta		= (1.0f + fProgress * 0.6f) * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x * fScaleDelta;
					m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y * fScaleDelta;
				}
				break;

			case 5:	// Blank Shield Spawn
				{
					float	fScaleDelta		= (0.9f + fProgress * 0.2f) * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x * fScaleDelta;
					m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y * fScaleDelta;
				}
				break;

			case 6:
			case 7:
			case 8:
			case 9:	// Plant leaf dust
				{
					// The only downward drift: leaves sink 16 units per second at factor 1.
					m_hInst.hTransitionData.vPosition.y		-= fDeltaTime * 16.0f * m_fCurrentScaleFactor;
				}
				break;

			case 10:
			case 11:
			case 12:
			case 13:	// Vine leaf dust
				{
					float	fScaleDelta		= (1.0f + fProgress * 0.3f) * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x * fScaleDelta;
					m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y * fScaleDelta;
				}
				break;

			case 14:	// Smoke start
			case 15:	// Smoke End
				{
					float	fScaleDelta		= (1.0f + fProgress * 0.2f) * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x * fScaleDelta;
					m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y * fScaleDelta;
				}
				break;

			case 16:	// Friendly fire fade burst
				{
					float	fScaleDelta		= (1.0f + fProgress * 1.0f) * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x * fScaleDelta;
					m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y * fScaleDelta;
				}
				break;

			// IDs 17 to 19 have no per-frame motion; they only fade.
			case 17:
				{

				}
				break;

			case 18:	// Clock decal 2
				{

				}
				break;

			case 19:	// Clock Decal 3
				{

				}
				break;

			case 20:
			case 21:
			case 22:	// Pickup Get Generic
				{
					m_hInst.hTransitionData.vPosition.y	+=	fDeltaTime * 48.0f * m_fCurrentScaleFactor;
				}
				break;

			case 23:	// Ammo pickup
				{
					m_hInst.hTransitionData.vPosition.y	+=	fDeltaTime * 48.0f * m_fCurrentScaleFactor;
				}
				break;

			case 24:	// Rolling pickup
				{
					m_hInst.hTransitionData.vPosition.y	+=	fDeltaTime * 32.0f * m_fCurrentScaleFactor;
				}
				break;

			case 25:	// Extra Pickup
				{
					m_hInst.hTransitionData.vPosition.y	+=	fDeltaTime * 48.0f * m_fCurrentScaleFactor;
				}
				break;

			case 26:	// Chip Pickup
				{
					m_hInst.hTransitionData.vPosition.y	+=	fDeltaTime * 72.0f * m_fCurrentScaleFactor;
				}
				break;

			case 27:	// Block destroy multi
				{
					float	fScaleDelta		= (1.0f + fProgress * 0.6f) * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x * fScaleDelta;
					m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y * fScaleDelta;
				}
				break;

			case 28:	// Boss death start
				{
					// Subtracts the scroll delta that may have been added above, so this effect
					// does not move with scrolling.
					m_hInst.hTransitionData.vPosition.x	-=	fDeltaScrollOffset;
					float	fScaleDelta		= (1.0f + fProgress * 0.4f) * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x * fScaleDelta;
					m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y * fScaleDelta;
					// It also grows by 40 percent over its life and rises 8 units per second at
					// factor 1.
					m_hInst.hTransitionData.vPosition.y	+=	fDeltaTime * 8.0f * m_fCurrentScaleFactor;
				}
				break;

			case 29:
			case 30:
			case 31:
			case 32:
			case 33:
			case 34:
			case 35:
			case 36:
			case 37:	// Boss death bursts // Star
				{
					float	fScaleDelta		= (1.0f + fProgress * 0.4f) * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x * fScaleDelta;
					m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y * fScaleDelta;
				}
				break;

			case 38:	// Spore container
				{
					// The fastest growth of any ID: three times the spawn scale by the end of
					// life.
					float	fScaleDelta		= (1.0f + fProgress * 2.0f) * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x * fScaleDelta;
					m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y * fScaleDelta;
				}
				break;

			case 39:	// Ammo pickup D
				{
					m_hInst.hTransitionData.vPosition.y		+= fDeltaTime * 48.0f * m_fCurrentScaleFactor;
				}
				break;

			case 40:	// Ammo pickup D burst
				{
					float	fScaleDelta		= (1.0f + fProgress * 1.5f) * m_fCurrentScaleFactor;
					m_hInst.hTransitionData.vScale.x	= m_hInst.vTransitionInitialScale.x * fScaleDelta;
					m_hInst.hTransitionData.vScale.y	= m_hInst.vTransitionInitialScale.y * fScaleDelta;
					// Unlike the other drift cases, this rise is not multiplied by
					// m_fCurrentScaleFactor.
					m_hInst.hTransitionData.vPosition.y	+=	fDeltaTime * 24.0f;
				}
				break;
			}

			// Uploaded every frame, even for IDs with no motion, because the scroll shift above
			// may have changed x.
			GameUtils.BatchHandler.UpdateBatchTransitionData(m_hInst.nBatchID, m_hInst.nBatchIndex, m_hInst.hTransitionData);

			// Check lifetime end
			if ((m_fCurrentTime > m_fTotalLifeTime) || (m_fEffectTypeAlpha < 0.05f))
			{
				// Runs after the upload, so the final frame is drawn before the slot goes to
				// Reset; a type alpha under 0.05 ends the effect early regardless of time.
				Reset();
				return;
			}
		}
	}

//-----------------------------------------------------------------------

	/** Key effect visualizer **/
	public class SGKeyEffects
	{
		/// <summary>
		/// The SGGameLogic lookup is cached in a static field, so only the first instance searches
		/// for the object named core; that object must exist with the component, or the
		/// GetComponent call fails.
		/// </summary>
		public SGKeyEffects()
		{
			if (GameLogic == null)
			{
				GameLogic = (SGGameLogic)(GameObject.Find("core").GetComponent("SGGameLogic"));
			}
		}

		/// <summary>
		/// Clears both timers and restarts the dust row cycle at 0, so the next dust puff lands 40
		/// units below the object.
		/// </summary>
		public void Reset()
		{
			m_nDustSpawnRandomizer	= 0;
			m_fTimeSinceDustSpawn	= 0.0f;
			m_fTimeSinceHeadSpawn	= 0.0f;
		}

		/// <summary>
		/// Expects one call per frame with the object to follow; the two timers run independently.
		/// </summary>
		public void Update(float fDeltaTime, SGGameUtils.SGGameObject hInst)
		{
			// Secondary dust spawns
			m_fTimeSinceDustSpawn	+= fDeltaTime;
			if (m_fTimeSinceDustSpawn > TIME_BETWEEN_DUSTEFFECT)
			{
				// Reset to zero rather than reduced by the interval, so leftover time is dropped
				// and the real spacing is 0.08 s plus up to one frame.
				m_fTimeSinceDustSpawn	= 0.0f;

				// The randomizer cycles 0, 1, 2, giving offsets of -40, 0 and +40 plus up to 8
				// units of jitter, so successive puffs step through three rows.
				float	fYOffset	= (m_nDustSpawnRandomizer - 1) * 40.0f + UnityEngine.Random.Range(-8.0f, 8.0f);
				GameLogic.EffectHandler.SpawnEffect(1, hInst.hTransform.position.x + UnityEngine.Random.Range(-8.0f, 8.0f), 
					hInst.hTransform.position.y + fYOffset);
				// Modulo 3 keeps the cycle within 0 to 2.
				m_nDustSpawnRandomizer	= (m_nDustSpawnRandomizer + 1) % 3;
			}

			// Head spawns
			m_fTimeSinceHeadSpawn	+= fDeltaTime;
			if (m_fTimeSinceHeadSpawn > TIME_BETWEEN_HEADEFFECT)
			{
				m_fTimeSinceHeadSpawn	= 0.0f;

				// Every 0.8 s, one effect with ID 2 spawns 36 units above the object.
				GameLogic.EffectHandler.SpawnEffect(2, hInst.hTransform.position.x, hInst.hTransform.position.y + 36);
			}
		}

		#region Data Members

		const float					TIME_BETWEEN_DUSTEFFECT		= 0.08f;
		const float					TIME_BETWEEN_HEADEFFECT		= 0.8f;

		int							m_nDustSpawnRandomizer;
		float						m_fTimeSinceDustSpawn;
		float						m_fTimeSinceHeadSpawn;

		/// <summary>
		/// Shared by all instances; set by the first constructor call.
		/// </summary>
		static SGGameLogic				GameLogic;
	
		#endregion
	}

//-----------------------------------------------------------------------

	/** Seamless looping audio sample player **/
	public partial class SGSeamlessAudio
	{
		/// <summary>
		/// Does not create the instance pair; only the other constructor allocates
		/// m_nUserAudioIndexArray.
		/// </summary>
		public SGSeamlessAudio() {}
		public SGSeamlessAudio(int nAudioID, float fLoopTime)
		{
			if (GameUtils == null)
			{
				GameUtils	= (SGGameUtils)(GameObject.Find("core").GetComponent("SGGameUtils"));
			}

			// Two handler instances are loaded with the same resource, nAudioID; m_nMasterIndex
			// picks which one the playback methods address.
			m_nUserAudioIndexArray	= new int[2];
			m_nUserAudioIndexArray[0]	= GameUtils.AudioHandler.CreateEmptyUserAudioInstance();
			m_nUserAudioIndexArray[1]	= GameUtils.AudioHandler.CreateEmptyUserAudioInstance();
			GameUtils.AudioHandler.SetUserAudioInstanceResource(m_nUserAudioIndexArray[0], nAudioID);
			GameUtils.AudioHandler.SetUserAudioInstanceResource(m_nUserAudioIndexArray[1], nAudioID);

			// Loop length converted to samples at 22050 per second and truncated; e.g. 2.5 s gives
			// 55125.
			m_nTriggerInPCM			= (int)(fLoopTime * PCM_PER_SECOND);
		}

		public bool IsPlaying()
		{
			// Queries only the master instance.
			return GameUtils.AudioHandler.IsUserAudioInstancePlaying(m_nUserAudioIndexArray[m_nMasterIndex]);
		}
		public void Stop()
		{
			// When active, both instances are stopped, whichever one is master.
			if (m_bActive)
			{
				// Stop
				GameUtils.AudioHandler.StopUserAudioInstance(m_nUserAudioIndexArray[0], true);
				GameUtils.AudioHandler.StopUserAudioInstance(m_nUserAudioIndexArray[1], true);
			}
			m_bActive			= false;
			// Master returns to instance 0 and the stored pitch and volume return to 1; these are
			// field resets only, and no call applies them to the audio.
			m_nMasterIndex			= 0;
			m_fCurrentPitch			= 1.0f;
			m_fCurrentVolume		= 1.0f;
		}
		public void Play()
		{
			if (m_bActive)
			{
				// Playing while active restarts from a full stop, which also makes instance 0 the
				// master.
				Stop();
			}

			// m_bActive takes the handler's return value, so a failed start leaves the player
			// inactive and later pitch and volume calls only store their values.
			m_bActive	= GameUtils.AudioHandler.PlayUserAudioInstance(m_nUserAudioIndexArray[m_nMasterIndex], false);
		}
		public void SetPitch(float fValue)
		{
			// Stored even when inactive; only an active player forwards it to the master instance.
			m_fCurrentPitch	= fValue;
			if (m_bActive)
			{
				GameUtils.AudioHandler.SetUserAudioInstancePitch(m_nUserAudioIndexArray[m_nMasterIndex], m_fCurrentPitch);
			}
		}
		public void SetVolume(float fValue)
		{
			// Same rule as SetPitch: always stored, forwarded only while active.
			m_fCurrentVolume	= fValue;
			if (m_bActive)
			{
				GameUtils.AudioHandler.SetUserAudioInstanceVolume(m_nUserAudioIndexArray[m_nMasterIndex], m_fCurrentVolume);
			}
		}

		#region Data Members

		/// <summary>
		/// Stays -1 unless the looping constructor sets it.
		/// </summary>
		private int							m_nTriggerInPCM	= -1;

		private bool						m_bActive;
		/// <summary>
		/// Index into the two-element m_nUserAudioIndexArray; Stop sets it to 0.
		/// </summary>
		private int							m_nMasterIndex;
		private int[]						m_nUserAudioIndexArray;
		private float						m_fCurrentPitch	= 1.0f;
		private float						m_fCurrentVolume	= 1.0f;

		/// <summary>
		/// Cached once for all players from the object named core.
		/// </summary>
		static SGGameUtils					GameUtils;

		/// <summary>
		/// Samples per second, used to turn loop seconds into m_nTriggerInPCM.
		/// </summary>
		const int							PCM_PER_SECOND		= 22050;
		#endregion
	}

	#endregion
}
