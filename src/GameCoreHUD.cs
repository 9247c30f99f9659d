namespace GameCoreHUD
{
}
