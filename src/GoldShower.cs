using UnityEngine;
using UnityEngine.UI;
using TMPro; //need to import for text mesh pro

public class GoldShower : MonoBehaviour
{
    public TextMeshProUGUI text;

    // Start is called before the first frame update
    void Start()
    {

    }

    private void Reset() {
        text = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame, so balance changes appear without any notification from GameData.
        text.text = GameData.GetInstance().playerData.softCurrency.ToString();
    }
}
