/*
 * Arranges the active children in a grid whose rows and columns come from fitType, optionally
 * stretching cells to fill the rect. All the work happens in CalculateLayoutInputHorizontal; the
 * other three layout overrides are empty. Grid counts use transform.childCount, which includes
 * inactive children, but placement walks rectChildren.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlexibleGridLayout : LayoutGroup
{
    public enum FitType
    {
        Uniform,
        Width,
        Height,
        FixedRows,
        FixedColumns
    }

    public FitType fitType;

    public int rows;
    public int columns;
    public Vector2 cellSize;
    public Vector2 spacing;

    public bool fitX;
    public bool fitY;

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        
        // Uniform, Width and Height start square: 7 children give ceil(sqrt 7) = 3 rows and 3
        // columns. Width then sets rows to ceil(7/3) = 3, and Height sets columns the same way.
        // The fixed modes keep the count set in the inspector.
        if (fitType == FitType.Width || fitType == FitType.Height || fitType == FitType.Uniform)
        {
            float sqrt = Mathf.Sqrt(transform.childCount);
            rows = Mathf.CeilToInt(sqrt);
            columns = Mathf.CeilToInt(sqrt);
        }

        if (fitType == FitType.Width || fitType == FitType.FixedColumns)
        {
            rows = Mathf.CeilToInt(transform.childCount / (float)columns);
        }

        if (fitType == FitType.Height || fitType == FitType.FixedRows)
        {
            columns = Mathf.CeilToInt(transform.childCount / (float)rows);
        }

        if (fitType == FitType.FixedColumns)
        {
            // Grows the rect's height to fit the rows: 3 rows of 100 with spacing 10 give 320.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, cellSize.y * rows + spacing.y * rows - spacing.y);
        }

        float parentWidth = rectTransform.rect.width;
        float parentHeight = rectTransform.rect.height;

        // Equals (width - spacing.x*(columns-1) - left - right) / columns; width 500, 3 columns,
        // spacing 10 and padding 10 give 153.3.
        float cellWidth = (parentWidth / columns) - (spacing.x / columns) * (columns - 1) - (padding.left / (float)columns) - (padding.right / (float)columns);
        float cellHeight = (parentHeight / rows) - (spacing.y / rows) * (rows - 1) - (padding.top/ (float)rows) - (padding.bottom/ (float)rows);

        cellSize.x = fitX ? cellWidth : cellSize.x;
        cellSize.y = fitY ? cellHeight : cellSize.y;

        int columnCount = 0;
        int rowCount = 0;

        for (int i = 0; i < rectChildren.Count; i++)
        {
            rowCount = i / columns;
            columnCount = i % columns;

            var item = rectChildren[i];

            var xPos = (cellSize.x * columnCount) + (spacing.x * columnCount) + padding.left;
            var yPos = (cellSize.y * rowCount) + (spacing.y * rowCount) + padding.top;

            SetChildAlongAxis(item, 0, xPos, cellSize.x);
            SetChildAlongAxis(item, 1, yPos, cellSize.y);
        }
    }

    public override void CalculateLayoutInputVertical()
    {
        
    }

    public override void SetLayoutHorizontal()
    {
        
    }

    public override void SetLayoutVertical()
    {
        
    }
}
