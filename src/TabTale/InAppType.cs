namespace TabTale
{
	// The game's in-app products; the packs are named by the ids of the real-money sheets.
	public enum InAppType
	{
		None,
		Logout,
		VideoCoins,
		NoAds,
		CoinsPack,
		GemsPackSmall,
		GemsPackLarge,
		CoinBooster,
		HeroWizard,
	}
}
