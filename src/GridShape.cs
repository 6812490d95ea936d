/*
 * Models a byte mask laid on an integer grid. Each shape keeps local rows of width by height
 * cells, a placement corner (minX, minY), a horizontal flip, a quarter-turn orientation, and one
 * byte reported for cells off the mask. The interface's default methods map global cells to local
 * ones through InverseTransform and answer overlap and containment questions by sampling Get cell
 * by cell over bounding boxes. GridShapeBuilder is the mutable implementation: its setters chain,
 * Clone and Build return independent copies, and MergeWithLocalShapes grows the mask while keeping
 * existing cells at the same global positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// minX..maxX and minY..maxY bound the placed shape in global cells, while width and height are the
/// unturned local size; globalWidth and globalHeight are that size swapped when orientation is odd.
/// </summary>
public interface GridShape
{
    public int minX { get; }
    public int minY { get; }
    public int globalWidth { get; }
    public int globalHeight { get; }
    public int maxX { get; }
    public int maxY { get; }

    public bool flipped { get; }
    public int orientation { get; }
    public int width { get; }
    public int height { get; }


    public GridShape Clone();
    public byte GetLocal(int localX, int localY);

    /// <summary>
    /// Local (-1, -1) lies outside every mask, so this yields whatever the implementation returns
    /// for off-mask cells; the builder returns its outside byte.
    /// </summary>
    public byte GetOutsideBounds()
    {
        return GetLocal(-1, -1);
    }

    public byte Get(int globalX, int globalY)
    {
        (globalX, globalY) = InverseTransform(globalX, globalY);

        return GetLocal(globalX, globalY);
    }

    /// <summary>
    /// Flips in local space first, then turns, then offsets by the corner. For width 3 and
    /// orientation 1, local (0, 0) lands at (minX + 0, minY + 2), since x takes y and y takes width
    /// - 1 - x.
    /// </summary>
    public (int x, int y) ForwardTransform(int localX, int localY)
    {
        if (flipped) localX = width - 1 - localX;

        switch (orientation % 4)
        {
            case 1:
                (localX, localY) = (localY, (-localX + width - 1));
                break;
            case 2:
                (localX, localY) = ((-localX + width - 1), (-localY + height - 1));
                break;
            case 3:
                (localX, localY) = ((-localY + height - 1), localX);
                break;
        }

        return (localX + minX, localY + minY);
    }

    /// <summary>
    /// Undoes ForwardTransform in reverse order: remove the corner, unturn within the global box,
    /// then unflip. w and h are the global box size, so for odd orientations they are height and
    /// width swapped.
    /// </summary>
    public (int x, int y) InverseTransform(int x, int y)
    {
        int w, h;

        x -= minX;
        y -= minY;

        if (orientation % 2 != 0) (w, h) = (height, width);
        else (w, h) = (width, height);

        switch (orientation % 4)
        {
            case 1:
                // Reverses forward's (y, width - 1 - x): h equals width here, so y becomes the
                // local x again and the swap restores both.
                y = -y + h - 1;
                (x, y) = (y, x);
                break;
            case 2:
                x = -x + w - 1;
                y = -y + h - 1;
                break;
            case 3:
                (x, y) = (y, -x + w - 1);
                break;
        }

        // The flip runs last because ForwardTransform applied it first; it mirrors over the
        // unturned width.
        if (flipped) x = width - 1 - x;

        return (x, y);
    }

    
    private bool IntersectsBounds(int minX, int minY, int maxX, int maxY)
    {
        if (maxX < this.minX) return false;
        if (minX > this.maxX) return false;
        if (maxY < this.minY) return false;
        if (minY > this.maxY) return false;

        return true;
    }

    public bool IntersectsBounds(int x, int y)
    {
        return IntersectsBounds(x, y, x, y);
    }

    public bool IntersectsBounds(GridShape other)
    {
        return IntersectsBounds(other.minX, other.minY, other.maxX, other.maxY);
    }

    /// <summary>
    /// Disjoint boxes still return the clamped bounds, with isValid false because a max falls below
    /// its min.
    /// </summary>
    public (int minX, int maxX, int minY, int maxY, bool isValid) GetIntersection(GridShape other)
    {
        int minX, maxX, minY, maxY;

        minX = Math.Max(this.minX, other.minX);
        maxX = Math.Min(this.maxX, other.maxX);
        minY = Math.Max(this.minY, other.minY);
        maxY = Math.Min(this.maxY, other.maxY);

        bool isValid = true;
        if (maxX < minX) isValid = false;
        if (maxY < minY) isValid = false;

        return (minX, maxX, minY, maxY, isValid);
    }

    public bool Intersects(int x, int y)
    {
        // Cells outside the global box never reach Get and take the outside byte; inside the box
        // only the value 1 counts as occupied.
        if (!IntersectsBounds(x, y)) return GetOutsideBounds() == 1;
        return Get(x, y) == 1;
    }

    public bool Intersects(int x, int y, Func<byte, bool> condition)
    {
        if (!IntersectsBounds(x, y)) return condition(GetOutsideBounds());
        return condition(Get(x, y));
    }

    public bool Intersects(GridShape other, Func<byte, byte, bool> condition = null)
    {
        // Default condition: both cells hold the same nonzero value.
        condition ??= (b, bOther) => (b > 0) && (b == bOther);

        // With disjoint boxes only the two outside bytes are compared, once.
        if (!IntersectsBounds(other)) return condition(GetOutsideBounds(), other.GetOutsideBounds());

        // Only the overlap rectangle is scanned, and the first cell pair meeting the condition
        // ends the search.
        var (minX, maxX, minY, maxY, _) = this.GetIntersection(other);

        for (int y = minY; y <= maxY; y++)
        {
            for (int x = minX; x <= maxX; x++)
            {
                if (condition(Get(x, y), other.Get(x, y))) return true;
            }
        }

        return false;
    }

    public bool FullyIntersects(GridShape other, Func<byte, byte, bool> condition = null)
    {
        // Scans every cell of this shape's own box; by default a cell passes when it is 0 or
        // equals the other shape's cell there, so every nonzero cell must be matched.
        condition ??= (b, bOther) => (b == 0) || (b == bOther);

        for (int y = minY; y <= maxY; y++)
        {
            for (int x = minX; x <= maxX; x++)
            {
                if (!condition(Get(x, y), other.Get(x, y))) return false;
            }
        }

        return true;
    }

    public bool FullyIntersectsRect(int width, int height, Func<byte, byte, bool> condition = null)
    {
        condition ??= (b, bOther) => (b == 0) || (b == bOther);

        for (int y = minY; y <= maxY; y++)
        {
            for (int x = minX; x <= maxX; x++)
            {
                // The rectangle anchored at global (0, 0) with the given size reads as 0 inside
                // and 1 outside, and each cell of this shape's box is tested against that value.
                byte bOther = ((x >= 0 && x < width) && (y >= 0 && y < height)) ? (byte)0 : (byte)1;
                if (!condition(Get(x, y), bOther)) return false;
            }
        }

        return true;
    }

    public bool IsTouchingTop()
    {
        if (minY <= 0) return true;
        return false;
    }

    public bool IsTouchingLeft()
    {
        if (minX <= 0) return true;
        return false;
    }
}

[Serializable]
public class GridShapeBuilder : GridShape
{
    /// <summary>
    /// Row-major local cells, index y * width + x.
    /// </summary>
    [UnityEngine.SerializeField] private byte[] data;
    /// <summary>
    /// Returned by GetLocal for any local coordinate outside width by height.
    /// </summary>
    public byte outside;

    [field: UnityEngine.SerializeField] public int minX { get; set; }
    [field: UnityEngine.SerializeField] public int minY { get; set; }
    public int globalWidth
    {
        get
        {
            if (orientation % 2 != 0) return height;
            return width;
        }
    }
    public int globalHeight
    {
        get
        {
            if (orientation % 2 != 0) return width;
            return height;
        }
    }
    public int maxX => minX + globalWidth - 1;
    public int maxY => minY + globalHeight - 1;

    [field: UnityEngine.SerializeField] public bool flipped { get; set; } = false;
    [field: UnityEngine.SerializeField] public int orientation { get; private set; } = 0;
    [field: UnityEngine.SerializeField] public int width { get; set; } = 0;
    [field: UnityEngine.SerializeField] public int height { get; set; } = 0;

    public GridShape shape => this;

    /// <summary>
    /// Rows needed for length cells, rounded up: 7 cells at width 3 give 2 + 1 = 3 rows.
    /// </summary>
    private static int GetHeight(int length, int width)
    {
        return (length / width) + Math.Sign(length % width);
    }

    public GridShapeBuilder() : this(1, 1)
    {

    }

    public GridShapeBuilder(int width, int height)
    {
        this.width = width;
        this.height = height;
        this.data = new byte[width * height];
    }

    public GridShapeBuilder(int x, int y, int width, int height, bool flipped, int orientation) : this(width, height)
    {
        // Folds negative turns into 0..3: -1 gives (-1 % 4) + 4 = 3, and -4 gives 0 + 4, which the
        // % 4 below turns into 0.
        if (orientation < 0) orientation = (orientation % 4) + 4;
        this.minX = x;
        this.minY = y;
        this.flipped = flipped;
        this.orientation = orientation % 4;
    }

    /// <summary>
    /// Height comes from the array length, so a partial last row still gets a full row of storage.
    /// </summary>
    private GridShapeBuilder(int x, int y, int width, bool flipped, int orientation, byte[] data, byte outside) : this(x, y, width, GetHeight(data.Length, width), flipped, orientation)
    {
        Array.Copy(data, this.data, data.Length);
        this.outside = outside;
    }

    public GridShapeBuilder(GridShape shape) : this(shape.width, shape.height)
    {
        Set(shape);
    }

    public GridShapeBuilder(GridShapeBuilder shape) : this(shape.width, shape.height)
    {
        Set(shape);
    }

    public GridShapeBuilder SetPosition(int minX, int minY)
    {
        this.minX = minX;
        this.minY = minY;
        return this;
    }

    public GridShapeBuilder SetOrientation(int orientation)
    {
        if (orientation < 0) orientation = (orientation % 4) + 4;
        this.orientation = orientation % 4;
        return this;
    }

    public GridShapeBuilder SetFlipped(bool flipped)
    {
        this.flipped = flipped;
        return this;
    }

    public GridShapeBuilder SetTransform(GridShape shape)
    {
        return SetTransform(shape.minX, shape.minY, shape.flipped, shape.orientation);
    }

    /// <summary>
    /// A flip or orientation left out keeps the builder's current one, so a call with only a
    /// position moves the shape without turning it.
    /// </summary>
    public GridShapeBuilder SetTransform(int minX, int minY, bool? flipped = null, int? orientation = null)
    {
        // Defaults are read before normalizing, so an omitted orientation reuses the already
        // normalized current value.
        int turn = orientation ?? this.orientation;
        if (turn < 0) turn = (turn % 4) + 4;
        this.minX = minX;
        this.minY = minY;
        this.flipped = flipped ?? this.flipped;
        this.orientation = turn % 4;
        return this;
    }

    public GridShapeBuilder SetData(byte[] newData, int newWidth)
    {
        this.width = newWidth;
        // The buffer is replaced only when its size changes; a fresh one starts zeroed.
        this.height = GetHeight(newData.Length, newWidth);
        if (data.Length != width * height) data = new byte[width * height];
        Array.Copy(newData, this.data, newData.Length);

        return this;
    }

    public GridShapeBuilder SetData(string newData, int newWidth)
    {
        this.width = newWidth;
        this.height = GetHeight(newData.Length, newWidth);
        if (data.Length != width * height) data = new byte[width * height];
        for (int i = 0; i < newData.Length; i++)
        {
            // Each character becomes its digit value, so "110011" at width 2 makes three rows: 1
            // 1, 0 0, 1 1.
            data[i] = (byte)(newData[i] - '0');
        }

        return this;
    }

	// Solid block of the given dimensions with every cell set to b.
	public GridShapeBuilder SetDataFill(int newWidth, int newHeight, byte b = 1)
	{
		this.width = newWidth;
		this.height = newHeight;
		if (data.Length != width * height) data = new byte[width * height];
		return SetDataFill(b);
	}

	public GridShapeBuilder SetDataFill(byte b)
	{
		Array.Fill<byte>(data, b);
		return this;
	}

    public GridShapeBuilder SetDataOutside(byte b)
    {
        this.outside = b;
        return this;
    }

    public GridShapeBuilder Set(GridShapeBuilder shape)
    {
        this.SetTransform(shape.minX, shape.minY, shape.flipped, shape.orientation);
        width = shape.width;
        height = shape.height;
        // Reallocation compares raw lengths; the copy then carries all of the source's cells
        // alongside the transform set above.
        if (data.Length != shape.data.Length) this.data = new byte[width * height];
        Array.Copy(shape.data, this.data, shape.data.Length);
        this.outside = shape.outside;

        return this;
    }

    public GridShapeBuilder Set(GridShape shape)
    {
        if (shape is GridShapeBuilder b) return Set(b);

        this.SetTransform(shape.minX, shape.minY, shape.flipped, shape.orientation);

        width = shape.width;
        height = shape.height;
        if (data.Length != width * height) this.data = new byte[width * height];

        // Samples the source through GetLocal, so any implementation can be copied; i maps to x =
        // i % width, y = i / width.
        for (int i = 0; i < data.Length; i++)
        {
            int x = i % width;
            int y = i / width;
            data[i] = shape.GetLocal(x, y);
        }

        outside = shape.GetOutsideBounds();

        return this;
    }

    public GridShape Clone()
    {
        return new GridShapeBuilder(this);
    }

    /// <summary>
    /// Returns a copy so later builder calls don't change the built shape.
    /// </summary>
    public GridShape Build()
    {
        return Clone();
    }

    public byte GetLocal(int localX, int localY)
    {
        if (localX < 0 || localX >= width || localY < 0 || localY >= height) return outside;
        return data[(localY * width) + localX];
    }

    /// <summary>
    /// Grows the mask to also cover the given shapes, placed in this builder's local unturned
    /// coordinates, and returns where the old local origin now sits in the new data.
    /// </summary>
    public (int x, int y) MergeWithLocalShapes(List<GridShape> shapes)
    {
        if (shapes.Count < 1) return (0, 0);

        // Bounds start as the current local box and widen to include each shape's bounds.
        int minX = 0, minY = 0, maxX = this.width - 1, maxY = this.height - 1;

        // figure out new bounds
        foreach (var other in shapes)
        {
            minX = Math.Min(minX, other.minX);
            minY = Math.Min(minY, other.minY);
            maxX = Math.Max(maxX, other.maxX);
            maxY = Math.Max(maxY, other.maxY);
        }

        int width = maxX - minX + 1, height = maxY - minY + 1;
        byte[] newData = new byte[width * height];

        // Old cells are copied at their shifted index; with a new minX of -1, local (0, 0) moves
        // to column 1.
        for (int i = 0; i < data.Length; i++)
        {
            int x = i % this.width;
            int y = i / this.width;
            int index = (y - minY) * width + (x - minX);
            newData[index] = shape.GetLocal(x, y);
        }

        foreach (var other in shapes)
        {
            for (int y = other.minY; y <= other.maxY; y++)
            {
                for (int x = other.minX; x <= other.maxX; x++)
                {
                    int index = (y - minY) * width + (x - minX);
                    byte b = other.Get(x, y);

                    // A 1 from a merged shape always overwrites; any other value only raises the
                    // cell, so 0 never clears it and a 1 can replace a larger value such as 2.
                    if (b == 1) newData[index] = b;
                    else if (b > newData[index]) newData[index] = b;
                }
            }
        }

        // growth on each side, mapped through the current transform
        int offsetX = -minX;
        int offsetY = -minY;
        int dW = maxX - (this.width - 1);
        int dH = maxY - (this.height - 1);

        // Left and right growth trade sides under a flip, since ForwardTransform mirrors before
        // turning.
        if (flipped) (offsetX, dW) = (dW, offsetX);

        // The turn decides which local side's growth ends up at the global left and top; for
        // orientation 1, global left shows top growth and global top shows right growth.
        switch (orientation)
        {
            case 1: (offsetX, offsetY) = (offsetY, dW); break;
            case 2: (offsetX, offsetY) = (dW, dH); break;
            case 3: (offsetX, offsetY) = (dH, offsetX); break;
        }

        // adjust and return
        data = newData;
        this.width = width;
        this.height = height;
        // Pulling the corner back by the growth on the global left and top keeps existing cells in
        // place globally: an unturned 2 by 2 mask merged with a shape spanning local x -1..1
        // becomes 3 wide and its minX drops by 1.
        this.minX -= offsetX;
        this.minY -= offsetY;

        // For that example this returns (1, 0), the old origin's offset in the new data.
        return (-minX, -minY);
    }

}
