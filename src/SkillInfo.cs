/*
 * Shows a text line over a half-transparent black base for five seconds. SetInfoTest shows it and
 * restarts the countdown. Update counts down and, when the time reaches zero, makes the base fully
 * transparent and clears the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillInfo : MonoBehaviour
{
    private float time = 0;
    public Text _text;
    public Image _base;
    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
	    // While no message is showing, time stays at 0 or below, so Update does nothing.
	    if (time > 0)
        {
            time -= Time.deltaTime;
            if (time <= 0)
            {
                _base.color = new Color(0, 0, 0, 0);
                _text.text = string.Empty;
            }
        }
	}

    public void SetInfoTest(string text)
    {
        _base.color = new Color(0, 0, 0, 0.5f);
        _text.text = text;
        time = 5.0f;
    }
}
