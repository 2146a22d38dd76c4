/*
 * Builds and animates a wall of text cells laid out as columns of numRows cells. RegenerateGrid
 * spawns numCols by numRows copies of the prefab, then SetContent fills them with generated
 * strings, empty ones shown as dashes, and SetColor tints their texts and polylines. Gather turns
 * the PEDElemScript children into rowCols, which most methods rely on. DoAnimation hides the cells
 * and Update reveals them row by row; once every row is shown, Update rewrites one random cell per
 * second.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Shapes;
using System.Linq;
using System;
using EasyButtons;
using UnityEngine.UI;

/// <summary>
/// Chooses which generator GenerateCSVTextContent uses for a column.
/// </summary>
public enum PEDTextColType { dates, dollars, numbers, mixed, words};

// generates & manages texts on a 2d x,y grid
public class PEDTextWallScript : MonoBehaviour
{
    /// <summary>
    /// Columns beyond the end of this array fall back to numbers.
    /// </summary>
    public PEDTextColType[] columnTypes;

    public GameObject prefab;

    public int numRows; public int numCols;

    List<TMP_Text> texts = new List<TMP_Text>();
    List<Polyline> lines = new List<Polyline>();

    List<PEDElemScript> elems = new List<PEDElemScript>();

    /// <summary>
    /// Indexed [column][row]; Gather and RegenerateGrid fill it column by column.
    /// </summary>
    public List<List<GameObject>> rowCols = new List<List<GameObject>>();
    public List<List<string>> csvTexts = new List<List<string>>();


    public bool doAnimation = true;


    /// <summary>
    /// Game time of the last random cell rewrite; Update compares against it to space rewrites one
    /// second apart.
    /// </summary>
    private float lastTimestamp;

    public Color c;
    public Color GetColor() {
        return c;
    }


    void Start() {
        lastTimestamp = Time.time;

        // for animation:
        timestampStart = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Next row Update reveals; reaching numRows ends the reveal and switches Update to random cell
    /// rewrites.
    /// </summary>
    int lastBlock;
    float timestampStart;
    public float rate = 5;
    [Button]
    public void DoAnimation() {
        // Set before the doAnimation check, so the reveal speed changes even when the animation is
        // skipped.
        rate = UnityEngine.Random.Range(1.2f, 3.5f);


        // doesn't support just playing the anim again
        if (!doAnimation) {
            return;
        }

        // enumerate the whole thing if not already enumerated
        if ((rowCols == null) || (rowCols.Count == 0)) {
            // Gather only fills rowCols when it is empty, so the cells must already exist as
            // children before the first run.
            Gather();
        }

        // on start, deactivate all
        lastBlock = 0;
        // this might cause a slight jump?
        timestampStart = Time.realtimeSinceStartup;
        

        // turn em all off and back on
        foreach (PEDElemScript elem in elems) {
            // Only cells Gather collected into elems are hidden; the reveal in Update turns them
            // back on a row at a time.
            elem.gameObject.SetActive(false);
        }

        // we technically want to flip horizontally
        if (UnityEngine.Random.Range(0f, 1f) > 0.5f) {
            // Reversing each column makes the reveal start from the opposite end; the reversal
            // stays in rowCols, so later SetContent and DoRandomCell use the flipped order, while
            // each PEDElemScript.index keeps its original value.
            foreach (List<GameObject> col in rowCols) {
                col.Reverse();
            }
        }
    }

    // grabs all texts and makes them visible
    [Button]
    public void ActivateTexts() {
        Gather();
        foreach (TMP_Text text in texts) {
            text.gameObject.SetActive(true);
        }
    }

    public void Update() {
        if (lastBlock < numRows) {
            float timeSinceStart = Time.realtimeSinceStartup - timestampStart;
            float totalTime = ((numRows)/rate);

            // Row j is shown once the elapsed seconds times numRows/rate exceed j: with numRows 10
            // and rate 2.5 that factor is 4, so all ten rows are visible after 2.5 seconds.
            int maxindex = (int) (timeSinceStart * totalTime);

            for (int i=lastBlock; i<maxindex; i++) {
                int j = i;
                // lastBlock holds the row just shown, so the next frame starts again from that
                // row; it only reaches numRows, ending the reveal, when maxindex passes numRows.
                lastBlock = j;
                if (j >= numRows) {
                    return;
                }
                foreach (var col in rowCols) {
                    col[j].gameObject.SetActive(true);
                }
            }
            
        } else {
            // Time.time is scaled game time, unlike the realtime clock used for the reveal.
            if (Time.time - lastTimestamp > 1f) {
                DoRandomCell();
                lastTimestamp = Time.time;
            }
        }
    }


    // generate the entire hierarchy
    public void Gather() {
        // Once rowCols holds anything, children added later are not picked up until it is cleared
        // again, as RegenerateGrid does.
        if ((rowCols != null) && (rowCols.Count > 0)) {
            return;
        }
        
        elems = GetComponentsInChildren<PEDElemScript>(true).ToList();

        rowCols.Clear();

        // build the list in a columnar manner
        for (int i=0; i<elems.Count; i++) {
            // Every numRows consecutive children form one column, which matches RegenerateGrid's
            // creation order; numRows must be positive or the modulo throws, and a leftover count
            // short of numRows yields a shorter last column.
            if (i%numRows == 0) {
                rowCols.Add(new List<GameObject>());
            }
            rowCols[i/numRows].Add(elems[i].gameObject);

            // Stores (column, row): with numRows 10, the 24th cell (i = 23) gets (2, 3).
            elems[i].index = new Vector2Int(i/numRows, i%numRows);
        }

        texts.Clear();
        // Every TMP_Text under this object is collected, not just those inside the cells.
        texts.AddRange(GetComponentsInChildren<TMP_Text>(true));

        lines.Clear();
        lines.AddRange(GetComponentsInChildren<Polyline>(true));

        Debug.Log("gathered " + texts.Count);
    }


    [Button, ExecuteInEditMode]
    public void SetColor() {
        Gather();
        SetColor(c);
    }
    /// <summary>
    /// Works only on the texts and lines from the last Gather.
    /// </summary>
    public void SetColor(Color c) {
        foreach (TMP_Text text in texts) {
            text.color = c;
        }
        foreach (Polyline lint in lines) {
            lint.Color = c;
        }
    }

    [Button, ExecuteInEditMode]
    public void SetContent() {
        Gather();

        GenerateCSVTextContent();
        // rowCols needs at least numCols columns, and no column may be longer than numRows, or the
        // lookups below go out of range.
        for (int j = 0; j < numCols; j++)
        {
            List<GameObject> col = rowCols[j];

            for (int k = 0; k< col.Count; k++) {
                GameObject elem = col[k];
                string csvstring = csvTexts[j][k];

                // An empty generated string hides the text and shows the cell's dash instead.
                if (csvstring == "") {
                    elem.GetComponentInChildren<PEDElemScript>().text.gameObject.SetActive(false);
                    elem.GetComponentInChildren<PEDElemScript>().dash.gameObject.SetActive(true);
                    elem.GetComponentInChildren<PEDElemScript>().isDashed = true;
                } else {
                    PEDElemScript findingElem = elem.GetComponentInChildren<PEDElemScript>();
                    findingElem.isDashed = false;
                    findingElem.text.gameObject.SetActive(true);
                    findingElem.dash.gameObject.SetActive(false);
                    findingElem.text.text = csvstring;
                }
            }
        }
    }

    public void GenerateCSVTextContent() {

        csvTexts = new List<List<string>>();
        for (int i=0; i<numCols; i++) {
            // Int Random.Range excludes its upper bound, so the offsets below range 0 to 11
            // thousand.
            PEDTextColType curCol = PEDTextColType.numbers;
            if (i < columnTypes.Length) {
                curCol = columnTypes[i];
            }

            List<string> _curColTexts = new List<string>();
            for (int j=0; j<numRows; j++) {
                string resultString = "";

                float r = UnityEngine.Random.Range(0f, 1f);

                 // dates
                if (curCol == PEDTextColType.dates) {
                    if (r > 0.6f) {
                        resultString = "";
                    } else {

                        // About 40 percent of cells stay blank; otherwise the month repeats every
                        // 12 rows (row 13 gives 02), the day is 01 to 31, and the year is 2001
                        // when r is below 0.3, else 2000.
                        resultString = ((j%12)+1).ToString("00") + "/" + UnityEngine.Random.Range(1, 32).ToString("00") + "/200" + ((r < 0.3f )? "1" : "0");
                    }
                }
                if (curCol == PEDTextColType.dollars) {
                    
                    // Row 3 yields a value from $30,000 to $41,000, rising with the row; N0 adds
                    // the current culture's group separators.
                    resultString = "$" + (j*(10000) + (1000)*UnityEngine.Random.Range(0, 12)).ToString("N0");
                }
                if (curCol == PEDTextColType.numbers) {
                    int num = j*(10000) + (1000)*UnityEngine.Random.Range(0, 12);
                    // One in ten cells gets up to 11,999 extra, and the value is blanked when r
                    // exceeds 0.5.
                    if (r < 0.1f) {
                        num+= UnityEngine.Random.Range(0, 12000);
                    }
                    resultString = num.ToString("N0");

                    if (r > 0.5f) {
                        resultString = "";
                    }
                }
                if (curCol == PEDTextColType.mixed) {
                    if (r < 0.5f) {
                        // For row 4: r of 0.1 gives "$400.00", r of 0.55 gives "$4.00-6.00", and r
                        // of 0.7 or more leaves the cell empty.
                        resultString = ((r< 0.2f) ? "$" : "") + (j*100).ToString("0.00");
                    } else if (r < 0.7f) {
                        resultString = ((r < 0.6f) ? "$" : "") + (j).ToString("0.00") + "-" + (j+2).ToString("0.00");
                    } else {
                        resultString = "";
                    }
                }
                if (curCol == PEDTextColType.words) {
                    // Depends only on row plus column, so the same cells get the same phrase on
                    // every run.
                    if (Mathf.Sin(j + i) < 0.5f) {
                        resultString = "Access is Restricted";
                    } else {
                        resultString = "Access Denied";
                    }
                }

                _curColTexts.Add(resultString);
            }

            this.csvTexts.Add(_curColTexts);

        }
    }



    [Button, ExecuteInEditMode]
    public void DeleteAllElems() {
        foreach (PEDElemScript elem in GetComponentsInChildren<PEDElemScript>(true)) {
            DestroyImmediate(elem.gameObject);
        }
    }


    [Button, ExecuteInEditMode]
    public void RegenerateGrid() {
        // delete all
        DeleteAllElems();
        rowCols.Clear();

        // generate in grid
        for (int i=0; i<numCols; i++) {
            rowCols.Add(new List<GameObject>());
            for (int j=0; j<numRows; j++) {
                var obj = Instantiate(prefab, transform);
                // Columns are 10 units apart in x and rows 2 units apart in y; creating them
                // column by column puts them in the child order Gather groups by.
                obj.transform.localPosition = new Vector3(10*i, 2*j, 0);

                rowCols[i].Add(obj);
            }
        }

        // Cleared again so that SetContent's Gather collects the new cells, their texts and lines.
        rowCols.Clear();
        SetContent();
        SetColor();
    }

    [Button, ExecuteInEditMode]
    public void ToggleLines() {
        // check current val of 1st
        bool val = !GetComponentInChildren<PEDElemScript>().outline.gameObject.activeSelf;
        // set all to the opposite
        foreach (PEDElemScript elem in GetComponentsInChildren<PEDElemScript>(true)) {
            // The new state comes from the first active cell's outline, and every cell, inactive
            // ones too, is set to its opposite.
            elem.outline.gameObject.SetActive(val);
        }
    }


    [Button, ExecuteInEditMode]
    public void DoRandomCell() {
        // i is the row and j the column, matching the [column][row] layout of rowCols, which must
        // already be gathered.
        int i = UnityEngine.Random.Range(0, numRows);
        int j = UnityEngine.Random.Range(0, numCols);
        PEDElemScript elem = rowCols[j][i].GetComponent<PEDElemScript>();
        

        // dash
        if (UnityEngine.Random.Range(0f, 1f) < 0.2f) {
            elem.text.gameObject.SetActive(false);
            elem.dash.gameObject.SetActive(true);
        } else {
            // text
            string x = "$" + (1000*UnityEngine.Random.Range(0, (i*100))).ToString("N0");

            // The amount grows with the row: row 0 always gives "$0", since Random.Range(0, 0)
            // returns 0, and row 5 gives up to "$499,000".
            elem.text.gameObject.SetActive(true);
            elem.dash.gameObject.SetActive(false);
            elem.ScrambleText(x);
        }
    }

}
