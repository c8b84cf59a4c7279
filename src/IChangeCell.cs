/// <summary>
/// Receiver notified with a cell index through OnChangeCell.
/// </summary>
public interface IChangeCell {
	void OnChangeCell( int ixCell );
}
