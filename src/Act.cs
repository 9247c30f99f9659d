/// <summary>
/// Signature for callbacks that take one agent action and return nothing.
/// </summary>
public delegate void Act(AgentAction action);
