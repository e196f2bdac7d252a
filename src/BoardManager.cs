/*
 * Keeps a Take5Model.Board in step with one RowManager per model row, keyed by the model Row
 * object, and turns row clicks into an OnRowSelect event carrying the row's current board index.
 * AddRow instantiates the prefab, registers the row in both the map and the board, and hooks its
 * click to SelectRow. At most one row is highlighted at a time, and turning CanSelectRow off also
 * clears the highlight.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardManager : MonoBehaviour {
    public delegate void OnSelectRowDelegate(int index);
    public event OnSelectRowDelegate OnRowSelect;

    public GameObject RowPrefab;

    private Take5Model.Board board;

    private Dictionary<Take5Model.Row, RowManager> rowMan;

    private RowManager selectedRow;
    private bool canSelect = true;
    public bool CanSelectRow {
        get { return canSelect; }
        set {
            canSelect = value;
            if (!canSelect) {
                DeselectRow();
            }
        }
    }

    public int NumRows {
        get { return board.NumRows; }
    }

    private void Awake() {
        Initialize();
    }
    private void Initialize() {
        if (board == null) {
            board = new Take5Model.Board();
            rowMan = new Dictionary<Take5Model.Row, RowManager>();
        }
    }

    public RowManager AddRow() {
        RowManager rman = Instantiate(RowPrefab, transform).GetComponent<RowManager>();
        // Initialize must run here because the model row is created there, and Start has not yet
        // run on a freshly instantiated object.
        rman.Initialize();
        // The name is read before board.AddRow, so the first row is named Row0 and the second
        // Row1.
        rman.name = "Row" + NumRows;
        rowMan[rman.row] = rman;

        board.AddRow(rman.row);
        rman.OnClick += SelectRow;
        return rman;
    }

    public void DeselectRow() {
        if (selectedRow != null) {
            selectedRow.Select(false);
        }
        selectedRow = null;
    }

    /// <summary>
    /// Linear scan in the board's order that returns -1 when the manager is not on the board.
    /// Indices follow the current order, so they change after SortRows.
    /// </summary>
    private int GetRowIndex(RowManager rowManager) {
        for (int i = 0; i < board.NumRows; i++) {
            if (rowMan[board.GetRow(i)] == rowManager) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Clicks are ignored while selection is off. The previous highlight is cleared first, so only
    /// the clicked row stays highlighted.
    /// </summary>
    private void SelectRow(RowManager rowManager) {
        if (canSelect) {
            DeselectRow();
            selectedRow = rowManager;
            selectedRow.Select(true);
            if (OnRowSelect != null) {
                OnRowSelect(GetRowIndex(rowManager));
            }
        }
    }

    public RowManager GetRowForCard(Take5Model.Card card) {
        Take5Model.Row row = board.GetRowForCard(card);
        if (row != null) {
            return rowMan[row];
        } else {
            return null;
        }
    }

    public RowManager GetRowByIndex(int index) {
        Take5Model.Row row = board.GetRow(index);
        if (row != null) { return rowMan[row]; } else {
            Debug.Log("BoardManager: Got null row for index " + index + ". NumRows: " + board.NumRows);
            return null;
        }
    }

    /// <summary>
    /// Sorts the model rows, then moves row i to y = -2.1·i over one second. For example, the third
    /// row (i = 2) goes to y = -4.2.
    /// </summary>
    public void SortAndDisplayRows() {
        board.SortRows();
        for (int i = 0; i < board.NumRows; i++) {
            rowMan[board.GetRow(i)].GetComponent<MoveTo>().MoveToPosition(new Vector3(0, -2.1f * i, 0), 1f);
        }

    }
}
