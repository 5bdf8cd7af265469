using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Health bar display: its width in pixels equals the health value.
/// </summary>
public class SrcBlood : MonoBehaviour
{
    public Image bloodView;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void setBlood(int blood,Color color)
    {
        // Values outside 0..100 are ignored, so the bar keeps its last width.
        if (blood >= 0 && blood <= 100)
        {
            bloodView.GetComponent<RectTransform>().sizeDelta = new Vector2(blood, bloodView.rectTransform.rect.height);
            bloodView.color = color;
        }

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
