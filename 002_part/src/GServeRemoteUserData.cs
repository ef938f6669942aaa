/// <summary>
/// Wraps a remote user for the friend-profile base, registering a new local-user data object as its
/// friend data and starting in the Idle state.
/// </summary>
public class GServeRemoteUserData : CProfileFriendInterface
{
	public enum State
	{
		Idle,
		Loading,
		LoadSuccess,
		LoadFailed
	}

	public GServeRemoteUserData.State _state;

	public GServeLocalUserData _baseData;

	public GServeRemoteUserData(CNGSRemoteUser remoteUser) : base(remoteUser)
	{
		this._baseData = new GServeLocalUserData();
		this.RegisterFriendDataInterface(this._baseData);
		this._state = GServeRemoteUserData.State.Idle;
	}
}
