/// <summary>
/// Contracts for getting a session handle, for refreshing, and for checking, reading or resetting a
/// session's state.
/// </summary>
internal interface IStoreProvider
{
    ISessionHandle GetStore();
}

internal interface IRefreshable
{
    void Refresh();
}

internal interface ISessionHandle
{
    bool IsReady();
    object GetState();
    void Reset();
}
