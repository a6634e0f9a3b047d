/*
 * Keeps a static reference to the Sun that started last, with its light gradient, strength and
 * direction; static Dissable and Enable toggle that object, doing nothing before Start.
 */
using UnityEngine;

public class Sun : MonoBehaviour {
    private static Sun ourInstance;
    public Gradient lightColor;
    public float lightStrength;
    public Vector3 direction;

    public static Sun GetInstance() {
        return ourInstance;
    }

    // Use this for initialization
    void Start() {
        ourInstance = this;
    }

    public static void Dissable() {
        if(ourInstance != null) {
            ourInstance.gameObject.SetActive(false);
        }
    }

    public static void Enable() {
        if (ourInstance != null) {
            ourInstance.gameObject.SetActive(true);
        }
    }
}
