namespace AgentSheetPlugin
{
}
