/*
 * Mirrors an InputField into a separate Text: on every value change it runs the typed string
 * through PersianTextFixHelper and shows the result.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class InputFieldPersianFixer : MonoBehaviour
{
    private InputField inputField;
    public Text PersianTxt;



    private void Awake()
    {
        inputField = GetComponent<InputField>();
        inputField.onValueChanged.AddListener(Fix);
    }

    public void Fix(string str)
    {
        // The very large row size keeps typed input on a single line.
        str = PersianTextFixHelper.GetStringFixed(str, 100000);
        PersianTxt.text = str;
    }
}
