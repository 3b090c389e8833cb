// Stands in for the AdMob plug-in's AdmobAd: shows no advert.
public class AdmobAd
{
	public enum BannerAdType
	{
		SmartBanner
	}

	private static AdmobAd s_instance;

	public static AdmobAd Instance()
	{
		if (s_instance == null)
			s_instance = new AdmobAd();
		return s_instance;
	}

	public void LoadBannerAd(BannerAdType adType, int topMargin, int leftMargin)
	{
	}

	public void ShowBannerAd()
	{
	}

	public void HideBannerAd()
	{
	}
}
