/*
 * Two small helpers: a looper that hands playback back and forth between two user audio instances,
 * and a one-dimensional damped spring whose position stays in 0..1. SGSeamlessAudio.Update polls
 * the master instance's playback position and, past the trigger sample, starts the other instance.
 * SGDampedSpring is set up by Init, pushed by Compress or Stretch, advanced by Update and read by
 * GetValue as its offset from rest times the total length.
 */
using UnityEngine;

public partial class SGGameLogic : MonoBehaviour
{
	public partial class SGSeamlessAudio
	{
		public void Update(float fDeltaTime)
		{
			if (!m_bActive)
			{
				return;
			}

			int nCurrentInPCM = GameUtils.AudioHandler.GetUserAudioInstanceCurrentTimeInPCM(m_nUserAudioIndexArray[m_nMasterIndex]);
			if (nCurrentInPCM >= m_nTriggerInPCM)
			{
				// Toggles the master between slots 0 and 1, then reapplies the stored pitch and
				// volume to the instance just started.
				m_nMasterIndex = (m_nMasterIndex + 1) % 2;

				GameUtils.AudioHandler.PlayUserAudioInstance(m_nUserAudioIndexArray[m_nMasterIndex], false);
				GameUtils.AudioHandler.SetUserAudioInstancePitch(m_nUserAudioIndexArray[m_nMasterIndex], m_fCurrentPitch);
				GameUtils.AudioHandler.SetUserAudioInstanceVolume(m_nUserAudioIndexArray[m_nMasterIndex], m_fCurrentVolume);
			}
		}
	}

    public struct SGDampedSpring
	{
		private float m_fM;
		private float m_fK;
		private float m_fB;
		private float m_fX0;
		private float m_fTotalLength;
		private float m_fDampeningX;
		private float m_fDampeningY;

        public void Init(float fTotalLength, float fM, float fK, float fB, float fX0)
        {
            m_fM = fM;
            m_fK = fK;
            m_fB = fB;
            m_fX0 = fX0;

            m_fTotalLength = fTotalLength;
            Reset();
        }

        public void Reset()
        {
            m_fDampeningX = m_fX0;
            m_fDampeningY = 0.0f;
        }

		public float GetValue()
        {
            return (m_fDampeningX - m_fX0) * m_fTotalLength;
        }

        public void Compress(float fValue0to1)
        {
            // Moves the position by a fraction of the distance from rest to 1; with x0 0.5 and
            // Compress(1), the position becomes 1 and GetValue gives half the total length.
            m_fDampeningX += (1.0f - m_fX0) * Mathf.Clamp01(fValue0to1);
            m_fDampeningX = Mathf.Clamp01(m_fDampeningX);
        }

        public void Stretch(float fValue0to1)
        {
            m_fDampeningX += (m_fX0 - 1.0f) * Mathf.Clamp01(fValue0to1);
            m_fDampeningX = Mathf.Clamp01(m_fDampeningX);
        }

        public void Update(float fDeltaTime)
        {
            m_fDampeningX = Mathf.Clamp01(m_fDampeningX);

            // Velocity is updated first from spring and damping force over mass (fM must be
            // nonzero), then position uses the new velocity. With k 10, b 1, m 1, x0 0.5, x 1,
            // velocity 0 and dt 0.1, velocity becomes -0.5 and x becomes 0.95.
            m_fDampeningY += (-m_fK * (m_fDampeningX - m_fX0) - m_fB * m_fDampeningY) / (m_fM) * fDeltaTime;
            m_fDampeningX += m_fDampeningY * fDeltaTime;
            m_fDampeningX = Mathf.Clamp01(m_fDampeningX);
        }
    }
}
