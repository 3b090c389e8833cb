// Stands in for the AdMob plug-in's AdmobAd: shows no advert, only keeps whether the banner is loaded and shown.
public class AdmobAd
{
	public enum BannerAdType
	{
		SmartBanner
	}

	private static AdmobAd s_instance;
	private bool m_bannerLoaded;
	private bool m_bannerShown;

	public static AdmobAd Instance()
	{
		if (s_instance == null)
			s_instance = new AdmobAd();
		return s_instance;
	}

	public void LoadBannerAd(BannerAdType adType, int topMargin, int leftMargin)
	{
		m_bannerLoaded = true;
	}

	public void ShowBannerAd()
	{
		m_bannerShown = m_bannerLoaded;
	}

	public void HideBannerAd()
	{
		m_bannerShown = false;
	}
}
