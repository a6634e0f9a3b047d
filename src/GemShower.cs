using UnityEngine;
using UnityEngine.UI;
using TMPro; //need to import for text mesh pro

public class GemShower : MonoBehaviour
{
    public TextMeshProUGUI text;

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// Runs only in the editor on add or reset; builds rely on the serialized reference.
    /// </summary>
    private void Reset() {
        text = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        text.text = GameData.GetInstance().playerData.hardCurrency.ToString();
    }
}
