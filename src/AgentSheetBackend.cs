namespace AgentSheetBackend
{
}
