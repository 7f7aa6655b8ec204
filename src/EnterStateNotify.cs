/// <summary>
/// Delegate type whose handlers receive one StateBase and return nothing.
/// </summary>
public delegate void EnterStateNotify(StateBase state);
