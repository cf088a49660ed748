/*
 * Chooses and applies a screen resolution for a Unity game and derives layout values from it.
 * Awake sets up five fixed device profiles, keeps up to 32 of the Screen.resolutions entries that
 * are at least 960 wide and match one of five aspect ratios, then restores the stored choice from
 * PlayerPrefs or falls back to the desktop resolution or a smaller one of the same ratio. It
 * writes the choice back, sets it windowed and then calls ScriptInit on the SGBoot component of
 * the "boot" object. OnBoot switches to full screen if the stored flag asks for it, and
 * OnResolutionChange re-applies whatever index PlayerPrefs holds. The size properties index with
 * the current resolution, so they are only meaningful once Awake has run.
 */
using UnityEngine;

public class SGDeviceSpecific : MonoBehaviour 
{	private const int MAX_RESOLUTION_DESCS = 32;
	/// <summary>
	/// These values index m_hDeviceProfileArray and fill nDeviceProfile, so their order must match
	/// the Init calls in Awake.
	/// </summary>
	private const int DEVICEPROFILE_3_2 = 0;
	private const int DEVICEPROFILE_4_3 = 1;
	private const int DEVICEPROFILE_5_4 = 2;
	private const int DEVICEPROFILE_16_9 = 3;
	private const int DEVICEPROFILE_16_10 = 4;
	private const int DEVICEPROFILE_TOTALCOUNT = 5;
	
	/// <summary>
	/// Virtual screen size for one aspect ratio; in every profile set in Awake the orthographic
	/// size is half the screen height.
	/// </summary>
	public struct SGDeviceProfile
	{	public int   nGameScreenWidth;
		public int	 nGameScreenHeight;
		public int   nOrthographicSize;
		public float fGameSceneWidth;
		public float fGameSceneHeight;
		
		public void Init( int _nGameScreenWidth, int _nGameScreenHeight, int _nOrthographicSize,
						  float _fGameSceneWidth, float _fGameSceneHeight )
		{	nGameScreenWidth = _nGameScreenWidth;
			nGameScreenHeight = _nGameScreenHeight;
			nOrthographicSize = _nOrthographicSize;
			fGameSceneWidth = _fGameSceneWidth;
			fGameSceneHeight = _fGameSceneHeight;
		}
	}
	
	/// <summary>
	/// The tier indices are ordered high, low, medium, and the field starts at zero, so a new
	/// instance reports high quality until SetQuality changes it.
	/// </summary>
	public class SGQualitySettings
	{	private const int QUALITY_SETUP_HIGH = 0;
		private const int QUALITY_SETUP_LOW = 1;
		private const int QUALITY_SETUP_MEDIUM = 2;
		private const int QUALITY_SETUP_COUNT = 3;
		
		int m_nCurrentSetupIndex;
		
		public bool USE_RETINA() { return m_nCurrentSetupIndex == QUALITY_SETUP_HIGH; }
		/// <summary>
		/// True for both high and medium, unlike USE_RETINA, which is true only for high.
		/// </summary>
		public bool USE_RETINA_UI() { return m_nCurrentSetupIndex != QUALITY_SETUP_LOW; }
		
		public bool USE_POSTFX_BLOOM() { return m_nCurrentSetupIndex == QUALITY_SETUP_HIGH; }
		public bool USE_POSTFX_VIGNETTE() { return m_nCurrentSetupIndex != QUALITY_SETUP_LOW; }
		
		public bool USE_ALL_FOGLAYERS() { return m_nCurrentSetupIndex == QUALITY_SETUP_HIGH; }
		public bool USE_ALL_SNOWLAYERS() { return m_nCurrentSetupIndex == QUALITY_SETUP_HIGH; }
		/// <summary>
		/// Medium uses neither the full nor the minimal fog and snow sets; only high and low turn
		/// one of them on.
		/// </summary>
		public bool USE_MINIMAL_FOGLAYERS() { return m_nCurrentSetupIndex == QUALITY_SETUP_LOW; }
		public bool USE_MINIMAL_SNOWLAYERS() { return m_nCurrentSetupIndex == QUALITY_SETUP_LOW; }
		
		public bool BOOTLOAD_ALL_EPISODE_CONTENT() { return true; }
		
		/// <summary>
		/// An out-of-range index is ignored and the previous tier stays in force.
		/// </summary>
		public void SetQuality( int nIndex )
		{	if ( nIndex < 0 || nIndex >= QUALITY_SETUP_COUNT )
				return;
			m_nCurrentSetupIndex = nIndex;
		}
	}
	public SGQualitySettings QUALITYSETTINGS;
	
	public struct SGResolutionDesc
	{	public int nWidth;
		public int nHeight;
		public int nDeviceProfile;
	}
	/// <summary>
	/// Only the first m_nValidResolutionCount slots of m_hResolutionArray hold real entries.
	/// </summary>
	private int m_nValidResolutionCount;
	/// <summary>
	/// Stays -1 until Awake picks an entry; all the size properties index the arrays with it.
	/// </summary>
	private int m_nCurrentResolutionIndex = -1;
	private SGResolutionDesc[] m_hResolutionArray;
	private SGDeviceProfile[] m_hDeviceProfileArray;
	
	private SGBoot m_hBootScript;
	
	//------------------------------------------------------------------------
	
	void Awake()
	{	Screen.showCursor = false;
		
		QUALITYSETTINGS = new SGQualitySettings();
		
		m_hDeviceProfileArray = new SGDeviceProfile[DEVICEPROFILE_TOTALCOUNT];
		// Profile slots follow the constant order: 3:2, 4:3, 5:4, 16:9, 16:10.
		m_hDeviceProfileArray[0].Init( 960, 640, 320, 960.0f, 640.0f );
		m_hDeviceProfileArray[1].Init( 1024, 768, 384, 1024.0f, 768.0f );
		m_hDeviceProfileArray[2].Init( 960, 768, 384, 960.0f, 768.0f );
		m_hDeviceProfileArray[3].Init( 1024, 576, 288, 1024.0f, 576.0f );
		m_hDeviceProfileArray[4].Init( 1024, 640, 320, 1024.0f, 640.0f );
		
		Resolution[] hSupportedResList = Screen.resolutions;
		m_hResolutionArray = new SGResolutionDesc[MAX_RESOLUTION_DESCS];
		
		m_nValidResolutionCount = 0;
		int nDeviceIndex = -1;
		for ( int i=0; i<hSupportedResList.Length; ++i )
		{	nDeviceIndex = -1;
			if ( hSupportedResList[i].width < 960 )   // 3:2
				continue;
			// Integer division decides the ratio, and the first match wins. For 1680x1050,
			// 1050/10*16 = 1680 gives 16:10. For 1366x768, 768/9*16 = 1360 matches nothing, so
			// that mode is dropped.
			if ( (hSupportedResList[i].height / 2) * 3 == hSupportedResList[i].width )
				nDeviceIndex = DEVICEPROFILE_3_2;
			else if ( (hSupportedResList[i].height / 3) * 4 == hSupportedResList[i].width )
				nDeviceIndex = DEVICEPROFILE_4_3;
			else if ( (hSupportedResList[i].height / 4) * 5 == hSupportedResList[i].width )
				nDeviceIndex = DEVICEPROFILE_5_4;
			else if ( (hSupportedResList[i].height / 9) * 16 == hSupportedResList[i].width )
				nDeviceIndex = DEVICEPROFILE_16_9;
			else if ( (hSupportedResList[i].height / 10) * 16 == hSupportedResList[i].width )
				nDeviceIndex = DEVICEPROFILE_16_10;
			
			// Dropped modes leave no gap, so an index names a position among the kept modes, in
			// Screen.resolutions order.
			if ( nDeviceIndex != -1 )
			{	int nNewResolutionIndex = m_nValidResolutionCount;
				m_hResolutionArray[nNewResolutionIndex].nWidth = hSupportedResList[i].width;
				m_hResolutionArray[nNewResolutionIndex].nHeight = hSupportedResList[i].height;
				m_hResolutionArray[nNewResolutionIndex].nDeviceProfile = nDeviceIndex;
				m_nValidResolutionCount++;
			}
			
			if ( m_nValidResolutionCount >= MAX_RESOLUTION_DESCS )
				break;
		}
		
		// Initialize Device Specifics
		bool bReinitSetup = true;
		bool bFullScreenSetup = false;
		// A stored index is reused only if it is in range and its slot still has the stored width
		// and height; otherwise the choice is derived again.
		if ( PlayerPrefs.HasKey( "SGRESOLUTION" ) )
		{	bFullScreenSetup = (PlayerPrefs.GetInt( "SGFULLSCREEN" ) != 0);
			m_nCurrentResolutionIndex = PlayerPrefs.GetInt( "SGRESOLUTION" );
			int nStoredWidth = PlayerPrefs.GetInt( "SGRESOLUTION_W" );
			int nStoredHeight = PlayerPrefs.GetInt( "SGRESOLUTION_H" );
			if ( m_nCurrentResolutionIndex >= 0 && m_nCurrentResolutionIndex < m_nValidResolutionCount )
			{	if ( m_hResolutionArray[m_nCurrentResolutionIndex].nWidth == nStoredWidth &&
				  	 m_hResolutionArray[m_nCurrentResolutionIndex].nHeight == nStoredHeight )
				{	bReinitSetup = false;
				}
			}
		}
		
		// An exact match with the desktop resolution is chosen and marked full screen.
		if ( bReinitSetup ) // use native resolution setup
		{	m_nCurrentResolutionIndex = -1;
			// find matching resolution
			for ( int i=0; i<m_nValidResolutionCount; ++i )
			{	if ( m_hResolutionArray[i].nWidth == Screen.currentResolution.width )
				{	if ( m_hResolutionArray[i].nHeight == Screen.currentResolution.height )
					{	bFullScreenSetup = true;
						m_nCurrentResolutionIndex = i;
						break;
					}
				}
			}
			
			// The desktop resolution is classified with the same integer ratio tests, so the
			// fallback only picks modes of the same profile.
			if ( m_nCurrentResolutionIndex == -1 ) // apparently unsupported resolution - use nearest last resolution screen below the setting.
			{	int nDeviceProfileIndex = -1;
				if ( (Screen.currentResolution.height / 2) * 3 == Screen.currentResolution.width )
					nDeviceProfileIndex = DEVICEPROFILE_3_2;
				else if ( (Screen.currentResolution.height / 3) * 4 == Screen.currentResolution.width )
					nDeviceProfileIndex = DEVICEPROFILE_4_3;
				else if ( (Screen.currentResolution.height / 4) * 5 == Screen.currentResolution.width )
					nDeviceProfileIndex = DEVICEPROFILE_5_4;
				else if ( (Screen.currentResolution.height / 9) * 16 == Screen.currentResolution.width )
					nDeviceProfileIndex = DEVICEPROFILE_16_9;
				else if ( (Screen.currentResolution.height / 10) * 16 == Screen.currentResolution.width )
					nDeviceProfileIndex = DEVICEPROFILE_16_10;
				
				// first try to find below/equal the current resolution
				for ( int i=m_nValidResolutionCount-1; i>=0; --i )
				{	if ( m_hResolutionArray[i].nWidth <= Screen.currentResolution.width )
					{	if ( m_hResolutionArray[i].nHeight <= Screen.currentResolution.height && nDeviceProfileIndex == m_hResolutionArray[i].nDeviceProfile )
						{	bFullScreenSetup = true;
							// The scan runs from the last kept mode down, so it takes the last
							// qualifying mode in list order, and it marks the choice full screen.
							m_nCurrentResolutionIndex = i;
							break;
						}
					}
				}
				
				// if it fails, first try to find below the current resolution
				if ( m_nCurrentResolutionIndex == -1 )
				{	for ( int i=m_nValidResolutionCount-1; i>=0; --i )
					{	if ( m_hResolutionArray[i].nWidth < Screen.currentResolution.width )
						{	if ( m_hResolutionArray[i].nHeight < Screen.currentResolution.height && nDeviceProfileIndex == m_hResolutionArray[i].nDeviceProfile )
							{	m_nCurrentResolutionIndex = i;
								// This second pass needs strictly smaller sizes and leaves the
								// full-screen flag unchanged.
								break;
							}
						}
					}
				}
			}
			
			// If nothing matched, the first kept mode is used.
			if ( m_nCurrentResolutionIndex == -1 )
				m_nCurrentResolutionIndex = 0;
		}
		
		// Saving the choice with its size lets the next launch take the restore path.
		PlayerPrefs.SetInt( "SGFULLSCREEN", bFullScreenSetup ? 1 : 0 );
		PlayerPrefs.SetInt( "SGRESOLUTION", m_nCurrentResolutionIndex );
		PlayerPrefs.SetInt( "SGRESOLUTION_W", m_hResolutionArray[m_nCurrentResolutionIndex].nWidth );
		PlayerPrefs.SetInt( "SGRESOLUTION_H", m_hResolutionArray[m_nCurrentResolutionIndex].nHeight );
		
		// Always windowed here; OnBoot switches to full screen later when the saved flag is set.
		Screen.SetResolution( m_hResolutionArray[m_nCurrentResolutionIndex].nWidth, m_hResolutionArray[m_nCurrentResolutionIndex].nHeight, false );
		
		// Initialize the boot system with the right settings
		m_hBootScript = (SGBoot)GameObject.Find("boot").GetComponent("SGBoot");
		// ScriptInit runs only after the resolution index is set, so the boot script can read the
		// size properties.
		m_hBootScript.ScriptInit();
	}
	
	//------------------------------------------------------------------------
	
	public void OnBoot()
	{	if ( PlayerPrefs.GetInt("SGFULLSCREEN") != 0 )
			Screen.SetResolution( m_hResolutionArray[m_nCurrentResolutionIndex].nWidth, m_hResolutionArray[m_nCurrentResolutionIndex].nHeight, true );
	}
	
	//------------------------------------------------------------------------
	
	public void OnResolutionChange()
	{	m_nCurrentResolutionIndex = PlayerPrefs.GetInt( "SGRESOLUTION" );
		PlayerPrefs.SetInt( "SGRESOLUTION_W", m_hResolutionArray[m_nCurrentResolutionIndex].nWidth );
		PlayerPrefs.SetInt( "SGRESOLUTION_H", m_hResolutionArray[m_nCurrentResolutionIndex].nHeight );
		
		Screen.SetResolution( m_hResolutionArray[m_nCurrentResolutionIndex].nWidth, m_hResolutionArray[m_nCurrentResolutionIndex].nHeight,
							  (PlayerPrefs.GetInt("SGFULLSCREEN") != 0) );
		
		// The boot script is told only after the new size has been applied and saved.
		m_hBootScript.OnResolutionChange();
	}
	
	//------------------------------------------------------------------------
	
	public void OnCoreInitiated()
	{
	}
	
	//------------------------------------------------------------------------
	// device specific implementation
	
	public int SCREENWIDTH { get { return m_hResolutionArray[m_nCurrentResolutionIndex].nWidth; } }		// in pixels
	public int SCREENHEIGHT { get { return m_hResolutionArray[m_nCurrentResolutionIndex].nHeight; } }	// in pixels
	
	public int VALIDRESOLUTIONCOUNT { get { return m_nValidResolutionCount; } }
	public int CURRENTRESOLUTIONINDEX { get { return m_nCurrentResolutionIndex; } }
	
	/// <summary>
	/// Maps the current resolution to its profile slot; every per-profile property below reads
	/// through it.
	/// </summary>
	private int CURRENTDEVICEPROFILE { get { return m_hResolutionArray[m_nCurrentResolutionIndex].nDeviceProfile; } }
	
	public int GAMESCREENWIDTH { get { return m_hDeviceProfileArray[CURRENTDEVICEPROFILE].nGameScreenWidth; } }	// in virtual gameview pixels
	public int GAMESCREENHEIGHT { get { return m_hDeviceProfileArray[CURRENTDEVICEPROFILE].nGameScreenHeight; } }	// in virtual gameview pixels
	public int ORTHOGRAPHICSIZE { get { return m_hDeviceProfileArray[CURRENTDEVICEPROFILE].nOrthographicSize; } }	// = GAMESCREENHEIGHT / 2
	
	/// <summary>
	/// Needs a mode at least 1600 wide, the high quality tier and more than 500 of graphics memory
	/// as reported by SystemInfo; 1680x1050 at high quality passes the width test.
	/// </summary>
	public bool RETINATEXTUREMODE { get { return m_hResolutionArray[m_nCurrentResolutionIndex].nWidth >= 1600 && QUALITYSETTINGS.USE_RETINA() && SystemInfo.graphicsMemorySize > 500; } }
	public bool RETINA_UI_MODE { get { return m_hResolutionArray[m_nCurrentResolutionIndex].nWidth >= 1600 && QUALITYSETTINGS.USE_RETINA_UI(); } }
	
	public float GAMEVIEW_HEIGHT { get { return 384.0f; } }
	/// <summary>
	/// With the 16:9 profile this is 384 / 576 ≈ 0.667.
	/// </summary>
	public float GAMEVIEW_HEIGHT_NORMALIZED { get { return GAMEVIEW_HEIGHT / GAMESCENE_HEIGHT; } }
	/// <summary>
	/// Adds 128 to the width and caps it at 2048: 1024 wide gives 1152/1152 = 1.0, and 1920 wide
	/// gives 2048/1152 ≈ 1.78.
	/// </summary>
	public float GAMEVIEW_SCREENSCALER { get { return Mathf.Min( SCREENWIDTH + 128.0f, 2048.0f ) / 1152.0f; } }
	
	public float GAMECAMERA_ORTHOGRAPHICSIZE { get { return GAMEVIEW_HEIGHT / 2.0f; } }
	/// <summary>
	/// The rect is normalized and centered. At 1024 wide its width is 1152/2048 = 0.5625 with x =
	/// 0.21875, and its height is 384*1.0/2048 = 0.1875 with y = 0.40625.
	/// </summary>
	public Rect GAMECAMERA_WIDERECT { get { return new Rect( (1.0f - Mathf.Min( SCREENWIDTH + 128.0f, 2048.0f ) / 2048.0f) * 0.5f, (1.0f - GAMEVIEW_HEIGHT * GAMEVIEW_SCREENSCALER / 2048.0f) * 0.5f,
															 Mathf.Min( SCREENWIDTH + 128.0f, 2048.0f ) / 2048.0f, GAMEVIEW_HEIGHT * GAMEVIEW_SCREENSCALER / 2048.0f ); } }
	/// <summary>
	/// Same centering as the wide rect, but with the profile scene height instead of the fixed 384.
	/// </summary>
	public Rect GAMECAMERA_FULLRECT { get { return new Rect( (1.0f - Mathf.Min( SCREENWIDTH + 128.0f, 2048.0f ) / 2048.0f) * 0.5f, (1.0f - GAMESCENE_HEIGHT * GAMEVIEW_SCREENSCALER / 2048.0f) * 0.5f,
															 Mathf.Min( SCREENWIDTH + 128.0f, 2048.0f ) / 2048.0f, GAMESCENE_HEIGHT * GAMEVIEW_SCREENSCALER / 2048.0f ); } }
	
	public float GAMESCENE_WIDTH { get { return m_hDeviceProfileArray[CURRENTDEVICEPROFILE].fGameSceneWidth; } }	// 960x640 => 960;		1024x768 => 1024; 960x768 => 960; 1024x576 => 1024; 1024x640 => 1024
	public float GAMESCENE_HEIGHT { get { return m_hDeviceProfileArray[CURRENTDEVICEPROFILE].fGameSceneHeight; } }	// 960x640 => 640;		1024x768 => 768; 960x768 => 768; 1024x576 => 576; 1024x640 => 640
	public float GAMESCENE_HALFWIDTH	{ get { return m_hDeviceProfileArray[CURRENTDEVICEPROFILE].fGameSceneWidth * 0.5f; } }
	public float GAMESCENE_HALFHEIGHT	{ get { return m_hDeviceProfileArray[CURRENTDEVICEPROFILE].fGameSceneHeight * 0.5f; } }
	
	/// <summary>
	/// Scales against a width of 1024: 1920 wide gives 1.875.
	/// </summary>
	public float INPUTZONE_SCALER { get { return SCREENWIDTH / 1024.0f; } }
	
	/// <summary>
	/// Same formula as INPUTZONE_SCALER.
	/// </summary>
	public float SCREENDPI_FACTOR { get { return SCREENWIDTH / 1024.0f; } }
	public float PATHUI_OFFSET_Y { get { return 240.0f; } }
	public float MANUAL_SEAMING_SIZE { get { return 1.0f; } }
	
	public float MYLING_CAUGHT_OFFSET_Y { get { return 0.0f; } }
	public float MYLINGFIRE_CAUGHT_OFFSET_Y { get { return 24.0f; } }
	
	//------------------------------------------------------------------------
	// for options
	
	public void GetValidResolutions( ref string[] hTextArray )
	{	if ( hTextArray.Length != m_nValidResolutionCount )
			return;
		
		// Reached only when the caller's array has exactly one slot per kept mode; otherwise
		// nothing is filled. Each slot keeps its resolution index, so a picked slot can be stored
		// as SGRESOLUTION.
		for ( int i=0; i<m_nValidResolutionCount; ++i )
		{	hTextArray[i] = m_hResolutionArray[i].nWidth + " x " + m_hResolutionArray[i].nHeight;
			switch ( m_hResolutionArray[i].nDeviceProfile )
			{	case DEVICEPROFILE_3_2:		hTextArray[i] += "\n(3:2)"; break;
				case DEVICEPROFILE_4_3:		hTextArray[i] += "\n(4:3)"; break;
				case DEVICEPROFILE_5_4:		hTextArray[i] += "\n(5:4)"; break;
				case DEVICEPROFILE_16_9:		hTextArray[i] += "\n(16:9)"; break;
				case DEVICEPROFILE_16_10:	hTextArray[i] += "\n(16:10)"; break;
			}
		}
	}
	
	private Resolution GetResolutionStruct( int nWidth, int nHeight )
	{	Resolution hResolution = new Resolution();
		hResolution.width = nWidth;
		hResolution.height = nHeight;
		// The refresh rate is fixed at 60 whatever the width and height are.
		hResolution.refreshRate = 60;
		return hResolution;
	}
}
