using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback
{
public class SetVersionText : MonoBehaviour {
    public string VersionNumber;
    public string Prefix;
    public string Suffix;

    // Start is called before the first frame update
    void Start () {
        // Needs a Text component on the same GameObject. Parts left unset join in as empty text.
        GetComponent<Text> ().text = Prefix + VersionNumber + Suffix;
    }
}
}
