/*
 * Sparse grid that grows on demand from a cell at (0, 0). Each cell is linked to its left, right,
 * up and down neighbours instead of being stored in an array. FindCellPos turns a world position
 * into cell coordinates, and BridgeCellPath walks the links from the origin to those coordinates,
 * creating and linking any missing cells on the way. AddObj, RemoveObj and AddCell all use these
 * two steps, so every lookup costs a walk from the origin. The debug region draws the cells and
 * their links.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public class ExtentsGrid
{
    public float cellWidth;
    public float cellHeight;
    /// <summary>
    /// cellSizeX and cellSizeY count the cells created during horizontal and vertical walks, not
    /// the grid's width and height.
    /// </summary>
    public int cellSizeX;
    public int cellSizeY;
    public int cellTotalCount;
    /// <summary>
    /// World position of the low corner of cell (0, 0); cell n on an axis spans originPos + n *
    /// size to originPos + (n + 1) * size.
    /// </summary>
    public Vector2 originPos;
    public ExtentsCell originCell;

    public ExtentsGrid(float newCellWidth, float newCellHeight)
    {
        cellWidth = newCellWidth;
        cellHeight = newCellHeight;

        // A new grid holds only the origin cell.
        Reset();
    }

    private void Reset()
    {
        originPos = Vector2.Zero;
        originCell = new ExtentsCell(this, 0, 0);
        cellSizeX = 0;
        cellSizeY = 0;
        cellTotalCount = 0;
    }

    public void FindCellPos(Vector2 checkPos, ref int cellX, ref int cellY)
    {
        int checkPosWithOriginX = (int)(checkPos.X - originPos.X);
        int checkPosWithOriginY = (int)(checkPos.Y - originPos.Y);

        // Positions and cell sizes are cast to int, so both are truncated before the integer
        // division.
        cellX = checkPosWithOriginX / (int)cellWidth;
        cellY = checkPosWithOriginY / (int)cellHeight;
        
        //Negatives require an extra -1
        cellX = checkPosWithOriginX < 0 ? cellX - 1 : cellX;
        cellY = checkPosWithOriginY < 0 ? cellY - 1 : cellY;
    }

    /// <summary>
    /// Returns the cell at (cellX, cellY). Only row 0 is extended sideways, so the grid forms a
    /// horizontal spine with columns hanging from it.
    /// </summary>
    public ExtentsCell BridgeCellPath(int cellX, int cellY)
    {
        int newCellCount = 0;
        ExtentsCell prevCell = originCell;
        ExtentsCell travelCell = originCell;
        int travelCellX = originCell.cellX;
        int travelCellY = originCell.cellY;
        
        //Go across the x axis
        while (travelCellX != cellX)
        {
            if (travelCellX > cellX)
            {
                travelCellX--;
                travelCell = travelCell.cellLeft;
            }
            else
            {
                travelCellX++;
                travelCell = travelCell.cellRight;
            }

            if (travelCell == null)
            {
                travelCell = new ExtentsCell(this, travelCellX, travelCellY);
                newCellCount++;
                cellSizeX++;

                // Links the new cell to the previous cell on the side that faces the walk.
                if (prevCell.cellX < travelCellX)
                {
                    prevCell.cellRight = travelCell;
                    travelCell.cellLeft = prevCell;
                }
                else
                {
                    prevCell.cellLeft = travelCell;
                    travelCell.cellRight = prevCell;
                }
            }

            prevCell = travelCell;          
        }

        //Then go up the y axis
        while (travelCellY != cellY)
        {
            if (travelCellY > cellY)
            {
                travelCellY--;
                travelCell = travelCell.cellDown;
            }
            else
            {
                travelCellY++;
                travelCell = travelCell.cellUp;
            }

            if (travelCell == null)
            {
                travelCell = new ExtentsCell(this, travelCellX, travelCellY);
                newCellCount++;
                cellSizeY++;
                                
                if(prevCell.cellY < travelCellY)
                {
                    prevCell.cellUp = travelCell;
                    travelCell.cellDown = prevCell;
                }
                else
                {
                    prevCell.cellDown = travelCell;
                    travelCell.cellUp = prevCell;
                }

                // A new cell in a column is also linked sideways when a neighbouring column
                // already holds a cell at that height. That cell is found by stepping up or down
                // from prevCell's side neighbours. Going up from (2, 0) with (1, 1) present sets
                // (1, 1).cellRight to the new (2, 1).
                ExtentsCell horizSearchCell;

                //Make it connected to horiz neighbors
                horizSearchCell = prevCell.cellLeft;
                if(horizSearchCell != null)
                {
                    if (prevCell.cellY < travelCellY)
                        horizSearchCell = horizSearchCell.cellUp;
                    else
                        horizSearchCell = horizSearchCell.cellDown;

                    if (horizSearchCell != null)
                    {
                        horizSearchCell.cellRight = travelCell;
                        travelCell.cellLeft = horizSearchCell;
                    }
                }
                
                horizSearchCell = prevCell.cellRight;
                if(horizSearchCell != null)
                {
                    if (prevCell.cellY < travelCellY)
                        horizSearchCell = horizSearchCell.cellUp;
                    else
                        horizSearchCell = horizSearchCell.cellDown;

                    if (horizSearchCell != null)
                    {
                        horizSearchCell.cellLeft = travelCell;
                        travelCell.cellRight = horizSearchCell;
                    }
                }
                
            }

            prevCell = travelCell;
        }

        // Only cells created in this call are added; existing cells along the path are reused.
        cellTotalCount += newCellCount;

        return travelCell;
    }

    public ExtentsCell AddObj(GameObj newObj)
    {
        int newCellX = 0;
        int newCellY = 0;

        // The cell is chosen from the object's current position and is created if none exists
        // there.
        FindCellPos(newObj.Pos, ref newCellX, ref newCellY);
        ExtentsCell newCell = BridgeCellPath(newCellX, newCellY);
        newCell.AddObj(newObj);

        return newCell;
    }

    public bool RemoveObj(GameObj newObj)
    {
        int newCellX = 0;
        int newCellY = 0;

        // The search uses the object's current position. An object that has moved into another
        // cell since AddObj is looked for in that other cell, and the walk may create cells.
        FindCellPos(newObj.Pos, ref newCellX, ref newCellY);
        ExtentsCell newCell = BridgeCellPath(newCellX, newCellY);

        return newCell.RemoveObj(newObj);
    }

    /// <summary>
    /// Builds the path of cells to a position without storing any object.
    /// </summary>
    public void AddCell(Vector2 newPos)
    {
        int newCellX = 0;
        int newCellY = 0;

        FindCellPos(newPos, ref newCellX, ref newCellY);
        BridgeCellPath(newCellX, newCellY);
    }

    #region Debug
    static Vector3 drawCellColor = new Vector3(1, 1, 0);
    /// <summary>
    /// Offsets each link line sideways so the four links of a cell do not overlap.
    /// </summary>
    static float debugAdd = 10;

    public static void DebugDrawCell(ExtentsGrid grid,  ExtentsCell drawCell, DebugDraw ddraw, Vector3 drawColor)
    {
        // Centre of the cell in world space.
        Vector2 drawPos = new Vector2(grid.originPos.X + drawCell.cellX * grid.cellWidth + 0.5f * grid.cellWidth,
                                      grid.originPos.Y + drawCell.cellY * grid.cellHeight + 0.5f * grid.cellHeight);

        // Each link direction is drawn one cell long in its own colour.
        if (drawCell.cellRight != null)
            ddraw.DrawLine(new Vector2(drawPos.X, drawPos.Y + debugAdd), new Vector2(drawPos.X + grid.cellWidth, drawPos.Y + debugAdd), Vector3.UnitX);
        if (drawCell.cellLeft != null)
            ddraw.DrawLine(new Vector2(drawPos.X, drawPos.Y - debugAdd), new Vector2(drawPos.X - grid.cellWidth, drawPos.Y - debugAdd), Vector3.UnitY);
        if (drawCell.cellUp != null)
            ddraw.DrawLine(new Vector2(drawPos.X + debugAdd, drawPos.Y), new Vector2(drawPos.X + debugAdd, drawPos.Y + grid.cellHeight), Vector3.UnitZ);
        if (drawCell.cellDown != null)
            ddraw.DrawLine(new Vector2(drawPos.X - debugAdd, drawPos.Y), new Vector2(drawPos.X - debugAdd, drawPos.Y - grid.cellHeight), Vector3.One);

        ddraw.DrawCircle(drawPos, 0.5f * grid.cellWidth, drawColor);
    }

    void DebugDrawUpDown(DebugDraw ddraw, ExtentsCell startCell)
    {
        ExtentsCell upDownRunner;

        upDownRunner = startCell.cellUp;
        while (upDownRunner != null)
        {
            DebugDrawCell(this, upDownRunner, ddraw, drawCellColor);
            upDownRunner = upDownRunner.cellUp;
        }

        upDownRunner = startCell.cellDown;
        while (upDownRunner != null)
        {
            DebugDrawCell(this, upDownRunner, ddraw, drawCellColor);
            upDownRunner = upDownRunner.cellDown;
        }
    }

    public void DebugDraw(DebugDraw ddraw)
    {
        // Outline of one cell at world zero marks the origin.
        ddraw.DrawRect(Vector2.Zero, cellWidth, cellHeight, 0, Vector3.UnitY);

        // Draws the origin's column, then walks row 0 both ways and draws each column from it,
        // which is the order in which BridgeCellPath links cells.
        DebugDrawUpDown(ddraw, originCell);

        ExtentsCell horizRunner = originCell.cellRight;
        while (horizRunner != null)
        {
            DebugDrawCell(this, horizRunner, ddraw, drawCellColor);
            DebugDrawUpDown(ddraw, horizRunner);

            horizRunner = horizRunner.cellRight;
        }

        horizRunner = originCell.cellLeft;
        while (horizRunner != null)
        {
            DebugDrawCell(this, horizRunner, ddraw, drawCellColor);
            DebugDrawUpDown(ddraw, horizRunner);

            horizRunner = horizRunner.cellLeft;
        }
    }
    #endregion
}
