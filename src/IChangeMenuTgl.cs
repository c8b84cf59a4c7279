/// <summary>
/// Receiver notified with an index through OnChgMenuTgl.
/// </summary>
public interface IChangeMenuTgl {
	void OnChgMenuTgl( int ix );
}
