using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a heading and a value. Both Text fields come from the inspector and must be assigned
/// before View or any colour setter runs.
/// </summary>
public class Inf1 : MonoBehaviour
{
	[SerializeField]
	private Text	_txtHead;
	[SerializeField]
	private Text	_txtVal;

	public void View( string head, string val )
	{
		_txtHead.text	= head;
		_txtVal.text	= val;
	}

	public void		SetHeadColor( Color col )
	{
		_txtHead.color	= col;
	}
	public void		SetValColor( Color col )
	{
		_txtVal.color	= col;
	}
	public void		SetColor( Color col )
	{
		SetHeadColor( col );
		SetValColor( col );
	}

	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
