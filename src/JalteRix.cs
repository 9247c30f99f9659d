namespace JalteRix
{
}
