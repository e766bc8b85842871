using UnityEngine;

/// <summary>
/// Carries an Id and a Type on a GameObject and has no behaviour of its own.
/// </summary>
public class Actor : MonoBehaviour {

    int id;
    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    int type;
    public int Type
    {
        get { return type; }
        set { type = value; }
    }

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
