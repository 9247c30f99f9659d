namespace GameRespawners
{
}
