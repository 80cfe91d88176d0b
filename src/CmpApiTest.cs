using UnityEngine;
using UnityEngine.UI;

public class CmpApiTest : MonoBehaviour {

    public CmpApiTest() {
    }

	// Use this for initialization
	void Start () {
        // Needs a UI Text on this object, or the next line throws.
        var text = GetComponent<UnityEngine.UI.Text>();

        text.text = "user id: " + Singleton<UserDataManager>.instance.UserId;
	}

	// Update is called once per frame
	void Update () {
	}
}
