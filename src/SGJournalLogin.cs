/*
 * Runs one frame of a two-field login form on a companion page, choosing one of three states from
 * flags kept across frames. After a successful login it fades the form out and plays a timed
 * status sequence, then reports 0 through nUserData. After a failed attempt it shakes the form for
 * half a second. Otherwise it handles hover and taps, Tab and Return, typed characters with key
 * repeat, cursor blinking and the credential check. Typed values live in m_hLoginFieldValue and
 * are copied into m_hButtonTextArray when they change; indices 0 and 1 are the fields and index 2
 * the login button.
 */
using System;

using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
    public partial class SGJournalLogin : SGCompanionContentPage
    {
        /// <summary>
        /// The base update runs first and fills nUserData, and only the logged-in branch overwrites
        /// it after 4.5 seconds. The three branches are exclusive in a frame, and m_bLoggedIn is
        /// checked before m_bAccessDenied.
        /// </summary>
        public override void OnPageUpdate(float fDeltaTime, bool bTouchInProgress, float fInputWorldPosX, float fInputWorldPosY, out int nUserData)
        {
            base.OnPageUpdate(fDeltaTime, bTouchInProgress, fInputWorldPosX, fInputWorldPosY, out nUserData);

            if (m_bLoggedIn)
            {
                m_fTimeSinceLoggedIn += fDeltaTime;
                // First phase, 0 to 0.2 s: the form fades out over 0.15 s. At 0.075 s fAlpha is 1
                // - 0.5 = 0.5, and from 0.15 s on it stays 0.
                if (m_fTimeSinceLoggedIn < 0.2f)
                {
                    float fAlpha = 1.0f - Mathf.Clamp01(m_fTimeSinceLoggedIn / 0.15f);
                    for (int i = 0; i < 3; i++)
                    {
                        // Every mesh fades from its control's current alpha. The field texts fade
                        // from full, while the login button's text (i = 2) fades from its own
                        // current alpha.
                        float fTargetAlpha = fAlpha * m_hButtonAlpha[i];
                        m_hButtonTextArray[i].SetTextAlphaColor((i >= 2) ? fTargetAlpha : fAlpha);

                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], fTargetAlpha);
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        m_hLoginTextArray[i].SetTextAlphaColor(fAlpha);
                    }

                    // The hint is faded only while the episode handler reports it visible.
                    if (GameLogic.EpisodeHandler.IsFutureBoxCodeVisible())
                    {
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hLoginSecretHint, fAlpha);
                    }
                }
                else
                {
                    // Second phase: the status text and icon fade in over 0.15 s starting at 0.2 s
                    // and reach full alpha at 0.35 s. After 0.4 s they are no longer touched.
                    if (m_fTimeSinceLoggedIn < 0.4f)
                    {
                        float fAlpha = Mathf.Clamp01((m_fTimeSinceLoggedIn - 0.2f) / 0.15f);
                        m_hLoginStatusText.SetTextAlphaColor(fAlpha);
                        GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hLoginStatus, fAlpha);
                    }

                    // The animation frame advances every 1/16 s and wraps after 8 frames. At 0.5
                    // s, 0.5 / 0.0625 = 8 and 8 % 8 = 0; at 0.7 s it is 11 % 8 = 3. Each frame
                    // moves the V offset down by one cell of height 1/21.333.
                    int nSilhouetteFrame = (int)(m_fTimeSinceLoggedIn / (1.0f / 16.0f)) % 8;
                    GameUtils.GameObjectHandler.SetPolygonUV(m_hLoginStatus.hMesh, 1.0f / 21.333333333f, 1.0f / 21.333333333f, 0.09375f, 0.8125f - (nSilhouetteFrame * (1.0f / 21.333333333f)));

                    // Messages switch at 2 s and 3 s, and after 4.5 s the page reports 0. The
                    // checks run from the latest time down, so only one applies per frame.
                    if (m_fTimeSinceLoggedIn > 4.5f)
                    {
                        nUserData = 0;//TRANSITION BACK
                    }
                    else if (m_fTimeSinceLoggedIn > 3.0f)
                    {
                        // m_nLoginStatusTextIndex remembers which message is shown, so SetText
                        // runs once per change instead of every frame.
                        if (m_nLoginStatusTextIndex != 2)
                        {
                            m_nLoginStatusTextIndex = 2;
                            m_hLoginStatusText.SetText(SGLocalization.TEXT[SGLocalization.SGT_JOURNAL_LOGINSTATUS_03]);
                        }
                    }
                    else if (m_fTimeSinceLoggedIn > 2.0f)
                    {
                        if (m_nLoginStatusTextIndex != 1)
                        {
                            m_nLoginStatusTextIndex = 1;
                            m_hLoginStatusText.SetText(SGLocalization.TEXT[SGLocalization.SGT_JOURNAL_LOGINSTATUS_02]);
                        }
                    }
                    else
                    {
                        if (m_nLoginStatusTextIndex != 0)
                        {
                            m_nLoginStatusTextIndex = 0;
                            m_hLoginStatusText.SetText(SGLocalization.TEXT[SGLocalization.SGT_JOURNAL_LOGINSTATUS_01]);
                        }
                    }
                }
            }
            else if (m_bAccessDenied)
            {
                // The shake is a sine at 60 rad/s with amplitude 4 and an envelope that falls
                // linearly to zero over 0.5 s. At 0.25 s the envelope is 0.5, so the offset swings
                // within ±2.
                m_fTimeSinceAccessDenied += fDeltaTime;

                float fAlphaInverted = 1.0f - Mathf.Clamp01(m_fTimeSinceAccessDenied / 0.5f);
                float fShakeValue = Mathf.Sin(m_fTimeSinceAccessDenied * 60.0f) * 4.0f * fAlphaInverted;

                for (int i = 0; i < 3; i++)
                {
                    m_hButtonTextArray[i].SetSwipeOffsetX(fShakeValue);
                    // Buttons are placed at their initial x plus the offset instead of being moved
                    // step by step, so the shake cannot drift.
                    m_hButtonArray[i].hTransitionData.vPosition.x = m_hButtonArray[i].vTransitionInitialPos.x + fShakeValue;
                    m_hButtonArray[i].hTransform.localPosition = m_hButtonArray[i].hTransitionData.vPosition;
                }
                for (int i = 0; i < 2; i++)
                {
                    m_hLoginTextArray[i].SetSwipeOffsetX(fShakeValue);
                }

                // The login button dims at 2 per second but not below 0.5, the same floor it has
                // when idle in the normal branch.
                m_hButtonAlpha[2] -= fDeltaTime * 2.0f;
                m_hButtonAlpha[2] = Mathf.Max(m_hButtonAlpha[2], 0.5f);

                m_hButtonTextArray[2].SetTextAlphaColor(m_hButtonAlpha[2]);
                GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[2], m_hButtonAlpha[2]);

                // After 0.5 s the flag clears and every offset returns to zero, so the next frame
                // runs the normal input branch.
                if (m_fTimeSinceAccessDenied > 0.5f)
                {
                    m_bAccessDenied = false;

                    for (int i = 0; i < 3; i++)
                    {
                        m_hButtonTextArray[i].SetSwipeOffsetX(0.0f);
                        m_hButtonArray[i].hTransitionData.vPosition.x = m_hButtonArray[i].vTransitionInitialPos.x;
                        m_hButtonArray[i].hTransform.localPosition = m_hButtonArray[i].hTransitionData.vPosition;
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        m_hLoginTextArray[i].SetSwipeOffsetX(0.0f);
                    }
                }
            }
            else
            {
                // Tab works only while a field is selected and toggles between index 0 and 1. It
                // restores the old field's colour, colours the new one, restarts the blink and
                // moves the cursor.
                if (m_nSelectedButtonIndex != -1 && Input.GetKeyDown(KeyCode.Tab))
                {
                    m_fKeyPressDuration = 0.0f;
                    m_hButtonTextArray[m_nSelectedButtonIndex].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
                    m_nSelectedButtonIndex = (m_nSelectedButtonIndex + 1) % 2;
                    m_hButtonTextArray[m_nSelectedButtonIndex].SetTextColorSingleValue(LOGINTEXT_SELECTED_COLORVALUE);

                    m_fCursorBlinkTimer = 0.0f;
                    m_hCursor.hRenderer.enabled = true;
                    // The cursor x is half the text's world width plus 4, cut to a whole unit; y
                    // sits 5 above the field's position.
                    m_hCursor.hTransitionData.vPosition.x = (int)(m_hButtonTextArray[m_nSelectedButtonIndex].GetTextWorldWidth() * 0.5f + 4.0f);
                    m_hCursor.hTransitionData.vPosition.y = m_hButtonArray[m_nSelectedButtonIndex].hTransitionData.vPosition.y + 5.0f;
                    m_hCursor.hTransform.localPosition = m_hCursor.hTransitionData.vPosition;
                }

                bool bTouchEnded = false;

                // Return counts only while the second field is selected. It deselects that field
                // and hides the cursor before the hit tests, and the flag also blocks field hover
                // for this frame.
                bool bEnterKeyPressed = m_nSelectedButtonIndex == 1 && Input.GetKeyDown(KeyCode.Return);
                if (bEnterKeyPressed)
                {
                    m_hCursor.hRenderer.enabled = false;
                    m_hButtonTextArray[m_nSelectedButtonIndex].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
                    m_nSelectedButtonIndex = -1;
                }

                // Holds the control under the pointer this frame, or -1, for the hover sound
                // further down.
                int nCurrentHighlightIndex = -1;

                // This local rect is rebuilt on each pass from the field renderer's world bounds
                // and tested against the input position.
                UnityEngine.Rect m_hButtonScreenRect = new UnityEngine.Rect();
                for (int i = 0; i < 3; i++)
                {
                    if (i < 2) //LOGIN FIELDS
                    {
                        m_hButtonScreenRect.x = m_hButtonArray[i].hRenderer.bounds.min.x;
                        m_hButtonScreenRect.y = m_hButtonArray[i].hRenderer.bounds.min.y;
                        m_hButtonScreenRect.width = m_hButtonArray[i].hRenderer.bounds.max.x - m_hButtonArray[i].hRenderer.bounds.min.x;
                        m_hButtonScreenRect.height = m_hButtonArray[i].hRenderer.bounds.max.y - m_hButtonArray[i].hRenderer.bounds.min.y;

                        bool bIsButtonActive = !bEnterKeyPressed && m_hButtonScreenRect.Contains(new Vector2(fInputWorldPosX, fInputWorldPosY));
                        if (bIsButtonActive)
                            nCurrentHighlightIndex = i;
                        // A field brightens at 1 per second up to COMPANION_HIGHLIGHT_ALPHA while
                        // selected or hovered. Otherwise it dims at 2 per second down to
                        // LOGINFIELD_BASE_ALPHA.
                        if (m_nSelectedButtonIndex == i || bIsButtonActive)
                        {
                            m_hButtonAlpha[i] += fDeltaTime;
                            m_hButtonAlpha[i] = Mathf.Min(m_hButtonAlpha[i], COMPANION_HIGHLIGHT_ALPHA);
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);

                            // A touch on an unselected field selects it. A touch elsewhere while
                            // this field is selected deselects it and hides the cursor.
                            if (bTouchInProgress)
                            {
                                if (m_nSelectedButtonIndex != i)
                                {
                                    if (m_nSelectedButtonIndex != -1)
                                    {
                                        m_hButtonTextArray[m_nSelectedButtonIndex].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
                                    }
                                    m_nSelectedButtonIndex = i;
                                    m_hButtonTextArray[m_nSelectedButtonIndex].SetTextColorSingleValue(LOGINTEXT_SELECTED_COLORVALUE);

                                    m_fCursorBlinkTimer = 0.0f;
                                    m_hCursor.hRenderer.enabled = true;
                                    m_hCursor.hTransitionData.vPosition.x = (int)(m_hButtonTextArray[m_nSelectedButtonIndex].GetTextWorldWidth() * 0.5f + 4.0f);
                                    m_hCursor.hTransitionData.vPosition.y = m_hButtonArray[m_nSelectedButtonIndex].hTransitionData.vPosition.y + 5.0f;
                                    m_hCursor.hTransform.localPosition = m_hCursor.hTransitionData.vPosition;
                                }
                                else if (!bIsButtonActive)
                                {
                                    if (m_nSelectedButtonIndex != -1)
                                    {
                                        m_hButtonTextArray[m_nSelectedButtonIndex].SetTextColorSingleValue(COMPANION_TEXT_BASE_COLORVALUE);
                                    }
                                    m_nSelectedButtonIndex = -1;
                                    m_hCursor.hRenderer.enabled = false;
                                }
                            }
                            // Typing goes only to the selected field and only while some key is
                            // held.
                            if (m_nSelectedButtonIndex == i && Input.anyKey)
                            {
                                bool bKeyModified = false;

                                // Picks the one held key to track for repeat, in this order:
                                // Backspace, then digits with the keypad before the top row, then
                                // letters A to Z. Any other key leaves -1.
                                int iPressedKey = -1;
                                if (Input.GetKey(KeyCode.Backspace))
                                {
                                    iPressedKey = (int)KeyCode.Backspace;
                                }
                                else
                                {
                                    for (int iNumCtr = 0; iNumCtr < 10; iNumCtr++)
                                    {
                                        if (iPressedKey != -1) break;
                                        if (Input.GetKey((KeyCode)((int)KeyCode.Keypad0 + iNumCtr)))
                                        {
                                            iPressedKey = (int)KeyCode.Keypad0 + iNumCtr;
                                        }
                                        else if (Input.GetKey((KeyCode)((int)KeyCode.Alpha0 + iNumCtr)))
                                        {
                                            iPressedKey = (int)KeyCode.Alpha0 + iNumCtr;
                                        }
                                    }
                                    for (int iLetterCtr = 0; iLetterCtr < 26; iLetterCtr++)
                                    {
                                        if (iPressedKey != -1) break;
                                        if (Input.GetKey((KeyCode)((int)KeyCode.A + iLetterCtr)))
                                        {
                                            iPressedKey = (int)KeyCode.A + iLetterCtr;
                                        }
                                    }
                                }

                                // The repeat timer restarts when the held key changes or no
                                // tracked key is held. Otherwise it grows by the frame time.
                                if (m_nCurrentKeyPressed != iPressedKey || iPressedKey == -1)
                                {
                                    m_fKeyPressDuration = 0.0f;
                                    m_nCurrentKeyPressed = iPressedKey;
                                }
                                else if (m_nCurrentKeyPressed == iPressedKey)
                                {
                                    m_fKeyPressDuration += fDeltaTime;
                                }

                                // Repeat trace: a fresh press adds a character and sets the timer
                                // to 0. Once the key is held past 0.3 s the character repeats and
                                // the timer is set to 0.2, so later repeats follow about every 0.1
                                // s.
                                bool bIsKeyPressedLongEnough = m_fKeyPressDuration > 0.3f;
                                // Backspace removes the last character only when the field is not
                                // empty. When it acts, bKeyModified makes the insert paths below
                                // skip.
                                if (m_hLoginFieldValue[m_nSelectedButtonIndex].Length > 0)
                                {
                                    if (Input.GetKeyDown(KeyCode.Backspace) || (bIsKeyPressedLongEnough && m_nCurrentKeyPressed == (int)KeyCode.Backspace))
                                    {
                                        bKeyModified = true;

                                        m_fKeyPressDuration = Input.GetKeyDown(KeyCode.Backspace) ? 0.0f : 0.2f;
                                        m_hLoginFieldValue[m_nSelectedButtonIndex] = m_hLoginFieldValue[m_nSelectedButtonIndex].Remove(m_hLoginFieldValue[m_nSelectedButtonIndex].Length - 1, 1);
                                    }
                                }
                                // Characters are appended only while the field holds fewer than
                                // 16, so typing never makes it longer than 16.
                                if (m_hLoginFieldValue[m_nSelectedButtonIndex].Length < 16)
                                {
                                    if (!bKeyModified)
                                    {
                                        for (int iNumCtr = 0; iNumCtr < 10; iNumCtr++)
                                        {
                                            // A digit is taken from either the top row or the
                                            // keypad, as a fresh press or as a repeat of the
                                            // tracked key. Only the first matching digit is added
                                            // in a frame.
                                            if (Input.GetKeyDown((KeyCode)((int)KeyCode.Alpha0 + iNumCtr)) || Input.GetKeyDown((KeyCode)((int)KeyCode.Keypad0 + iNumCtr)) || (bIsKeyPressedLongEnough && m_nCurrentKeyPressed == ((int)KeyCode.Alpha0 + iNumCtr) || (bIsKeyPressedLongEnough && m_nCurrentKeyPressed == ((int)KeyCode.Keypad0 + iNumCtr))))
                                            {
                                                bKeyModified = true;
                                                // The timer is set to 0 on a fresh press and to 0.2
                                                // on a repeat, which fixes the repeat interval.
                                                m_fKeyPressDuration = (!Input.GetKeyDown((KeyCode)((int)KeyCode.Alpha0 + iNumCtr)) && !Input.GetKeyDown((KeyCode)((int)KeyCode.Keypad0 + iNumCtr))) ? 0.2f : 0.0f;
                                                m_hLoginFieldValue[m_nSelectedButtonIndex] = m_hLoginFieldValue[m_nSelectedButtonIndex].Insert(m_hLoginFieldValue[m_nSelectedButtonIndex].Length, iNumCtr.ToString());
                                            }
                                            if (bKeyModified)
                                                break;
                                        }
                                    }
                                    if (!bKeyModified)
                                    {
                                        for (int iLetterCtr = 0; iLetterCtr < 26; iLetterCtr++)
                                        {
                                            if (Input.GetKeyDown((KeyCode)((int)KeyCode.A + iLetterCtr)) || (bIsKeyPressedLongEnough && m_nCurrentKeyPressed == ((int)KeyCode.A + iLetterCtr)))
                                            {
                                                bKeyModified = true;
                                                m_fKeyPressDuration = !Input.GetKeyDown((KeyCode)((int)KeyCode.A + iLetterCtr)) ? 0.2f : 0.0f;
                                                // Letters are always stored in lower case, built as
                                                // 'a' plus the letter index.
                                                m_hLoginFieldValue[m_nSelectedButtonIndex] = m_hLoginFieldValue[m_nSelectedButtonIndex].Insert(m_hLoginFieldValue[m_nSelectedButtonIndex].Length, Convert.ToChar((int)'a' + iLetterCtr).ToString());
                                            }
                                            if (bKeyModified)
                                                break;
                                        }
                                    }
                                }

                                // On any change the shown text is refreshed, the cursor moves to
                                // the new end of the text and its blink restarts, and a typing
                                // sound plays.
                                if (bKeyModified)
                                {
                                    m_fCursorBlinkTimer = 0.0f;

                                    m_hButtonTextArray[m_nSelectedButtonIndex].SetText(m_hLoginFieldValue[m_nSelectedButtonIndex]);
                                    m_hCursor.hTransitionData.vPosition.x = (int)(m_hButtonTextArray[m_nSelectedButtonIndex].GetTextWorldWidth() * 0.5f + 4.0f);
                                    m_hCursor.hTransform.localPosition = m_hCursor.hTransitionData.vPosition;
                                    GameLogic.PlayGameAudio(SFX_COMPANION_LOGIN_CHARBYCHAR, false);
                                }
                            }
                        }
                        else
                        {
                            m_hButtonAlpha[i] -= fDeltaTime * 2.0f;
                            m_hButtonAlpha[i] = Mathf.Max(m_hButtonAlpha[i], LOGINFIELD_BASE_ALPHA);
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);
                        }
                    }
                    else //LOGIN BUTTON
                    {
                        // The login button is hit-tested as a circle of radius 16 around its
                        // position plus the parent's position, not by renderer bounds like the
                        // fields.
                        float fLoginButtonScreenPosX = m_hParent.hTransitionData.vPosition.x + m_hButtonArray[i].hTransitionData.vPosition.x;
                        float fLoginButtonScreenPosY = m_hParent.hTransitionData.vPosition.y + m_hButtonArray[i].hTransitionData.vPosition.y;

                        if (GameLogic.IsPointsWithinRadius(fLoginButtonScreenPosX, fLoginButtonScreenPosY, fInputWorldPosX, fInputWorldPosY, 16.0f))
                        {
                            nCurrentHighlightIndex = i;
                            m_hButtonAlpha[i] += fDeltaTime;
                            // While hovered, its alpha rises at 1 per second up to
                            // LOGINTEXT_SELECTED_COLORVALUE. Otherwise it falls at 2 per second to
                            // 0.5, for both text and mesh.
                            m_hButtonAlpha[i] = Mathf.Min(m_hButtonAlpha[i], LOGINTEXT_SELECTED_COLORVALUE);
                            m_hButtonTextArray[i].SetTextAlphaColor(m_hButtonAlpha[i]);
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);

                            // A touch in progress inside the circle counts as pressing the button
                            // this frame.
                            if (bTouchInProgress)
                            {
                                bTouchEnded = true;
                                GameLogic.PlayGameAudio(SFX_COMPANION_PUSH_BUTTON, false);
                            }
                        }
                        else
                        {
                            m_hButtonAlpha[i] -= fDeltaTime * 2.0f;
                            m_hButtonAlpha[i] = Mathf.Max(m_hButtonAlpha[i], 0.5f);
                            m_hButtonTextArray[i].SetTextAlphaColor(m_hButtonAlpha[i]);
                            GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hButtonArray[i], m_hButtonAlpha[i]);
                        }
                    }
                }
                // The hover sound plays only when the pointer moves onto a control and more than
                // 0.08 s has passed since the last one. Moving off a control still updates
                // m_nHighlightIndex, but silently.
                m_fTimeSinceHighlightChange += fDeltaTime;
                if (m_nHighlightIndex != nCurrentHighlightIndex)
                {
                    if (nCurrentHighlightIndex != -1 && m_fTimeSinceHighlightChange > 0.08f)
                    {
                        m_fTimeSinceHighlightChange = 0.0f;
                        GameLogic.PlayGameAudio(SFX_COMPANION_MOUSEOVER_DEFAULT, false);
                    }
                    m_nHighlightIndex = nCurrentHighlightIndex;
                }
                
                if (m_hCursor.hRenderer.enabled)
                {
                    m_fCursorBlinkTimer += fDeltaTime;
                    // Blink alpha is sin(8t) mapped to 0..1, so one cycle takes about 0.79 s.
                    // Resetting the timer restarts the cycle at half alpha.
                    GameUtils.GameObjectHandler.SetMeshVertexAlphaColor(m_hCursor, Mathf.Sin(m_fCursorBlinkTimer * 8.0f) * 0.5f + 0.5f);
                }

                if (bTouchEnded || bEnterKeyPressed)
                {
                    // Both fields must exactly equal fixed expected strings. On success
                    // m_bLoggedIn is set, and the next frame starts the logged-in sequence.
                    if (m_hLoginFieldValue[0] == "theoalm68" && m_hLoginFieldValue[1] == "1894")
                    {
                        m_bLoggedIn = true;
                        GameLogic.PlayGameAudio(SFX_COMPANION_LOGIN_SUCCESS, false);
                        GameLogic.PlayGameAudio(SFX_COMPANION_LOGIN_IN_PROGRESS, false);
                    }
                    else
                    {
                        // Failure starts the shake and clears the key-repeat state, so a key still
                        // held does not go on repeating once input resumes.
                        m_bAccessDenied = true;
                        m_nCurrentKeyPressed = -1;
                        m_fKeyPressDuration = 0.0f;
                        m_fTimeSinceAccessDenied = 0.0f;
                        GameLogic.PlayGameAudio(SFX_COMPANION_LOGIN_DENIED, false);
                    }
                }
            }
        }
    }
}
