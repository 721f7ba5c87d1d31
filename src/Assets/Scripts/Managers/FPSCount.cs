using UnityEngine;
using UnityEngine.UI;

public class FPSCount : MyBehaviour
{
    [SerializeField]
    private Text TextBox;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The rate comes from the last frame alone, so it changes every frame.
        TextBox.text = Mathf.RoundToInt(1.0f / Time.deltaTime).ToString();
    }
}
