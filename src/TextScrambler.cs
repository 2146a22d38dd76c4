/*
 * Animates one string into another by changing one random position per step and passing each
 * intermediate string to a callback. Scramble is an extension method that starts the coroutine on
 * the given MonoBehaviour. The coroutine visits each index of the longer string exactly once and
 * spreads the steps evenly over the given time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class TextScrambler
{
    public static void Scramble(this MonoBehaviour monoBehaviour, string initial, string final, float time, System.Action<string> assignFunction) {
        monoBehaviour.StartCoroutine(ScrambleCoroutine(initial, final, time, assignFunction));
    }

    static IEnumerator ScrambleCoroutine(string initial, string final, float time, System.Action<string> assignFunction) {
        string input = initial.Length > final.Length ? initial : final; // take the longer of the two inputs
        // There is one step per character of the longer string; for example, 2 seconds over 8
        // characters waits 0.25 seconds per step.
        WaitForSeconds waitTime = new WaitForSeconds(time / input.Length);

        List<int> positions = new List<int>(input.Length);
        for (int i = 0; i < input.Length; i++) {
            positions.Add(i);
        }

        StringBuilder stringBuilderInitial = new StringBuilder(initial);

        while (positions.Count > 0) {
            int spotToChange = Random.Range(0, positions.Count);
            int position = positions[spotToChange];

            if (position < stringBuilderInitial.Length)
            {
                if (position < final.Length)
                {
                    stringBuilderInitial[position] = final[position];
                }
                else
                {
                    // Positions past the end of final are deleted instead of replaced. The list
                    // stays in ascending order, so each pending entry after this slot is moved
                    // down by one to follow the shifted characters.
                    stringBuilderInitial.Remove(position, 1);

                    if (spotToChange < positions.Count - 1)
                    {
                        for (int i = spotToChange + 1; i < positions.Count; i++)
                        {
                            positions[i]--;
                        }
                    }
                }
            }
            else
            {
                // When final is longer, the builder is padded with spaces up to this index so the
                // character can be written in place.
                stringBuilderInitial.Append(' ', position + 1 - stringBuilderInitial.Length);
                stringBuilderInitial[position] = final[position];
            }

            positions.RemoveAt(spotToChange);

            assignFunction.Invoke(stringBuilderInitial.ToString());

            yield return waitTime;
        }
    }
}
