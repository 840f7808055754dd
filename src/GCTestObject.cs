using UnityEngine;

public class GCTestObject : MonoBehaviour 
{
	// Objects that will receive a message from us must be named exactly the same as type name.
	// In this case thats the name of the manager class

	public UnityEngine.GUIText statusText;

	/// <summary>
	/// GetType gives the runtime type, so a subclass would take its own name instead.
	/// </summary>
	void Awake()
	{
		// set ourname as our class name.  Could set this manually in Inspector instead
		gameObject.name = this.GetType().ToString();
	}

	// Receives a message sent to this object by name
	public void receiveTime( string data ) 
	{
		// statusText must be assigned, and data is shown unchanged.
		statusText.text = data;
	}
}
