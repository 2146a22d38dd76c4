/*
 * Fills two input fields with default map dimensions and, on click, asks the board to generate a
 * map of the parsed size.
 */
using TMPro;
using UnityEngine;

public class GenerateMapUIScript : MonoBehaviour
{

    [SerializeField]
    private GameObject _inputX;
    [SerializeField]
    private GameObject _inputY;


    public void Start()
    {
        // Defaults to a 14 by 11 map.
        _inputY.GetComponent<TMP_InputField>().text = 11.ToString();
        _inputX.GetComponent<TMP_InputField>().text = 14.ToString();

    }

    public void OnClickGenerateMap()
    {
        var inputX = 0;
        // TryParse sets 0 when the text is not a number, so bad input fails the positive check
        // below.
        int.TryParse(_inputX.GetComponent<TMP_InputField>().text, out inputX);

        var inputY = 0;
        int.TryParse(_inputY.GetComponent<TMP_InputField>().text, out inputY);

        // Zero or negative sizes skip generation without any feedback.
        if (inputX > 0 && inputY > 0)
        {
            StaticInstance<BoardGame>.Instance.GenerateNewMap(inputX, inputY);
        }
    }

}
