namespace ElleVo.NavViewCore.DTM;

public static class Utilities
{
    /// <summary>
    /// A jagged array of <paramref name="rows"/> rows of <paramref name="columns"/> elements each, every
    /// element set to <paramref name="initialValue"/>.
    /// </summary>
    public static T[][] NewJuggedArray<T>(int rows, int columns, T initialValue = default)
    {
        var result = new T[rows][];
        for (var row = 0; row < rows; row++)
        {
            var line = new T[columns];
            if (!Equals(initialValue, default(T)))
            {
                for (var column = 0; column < columns; column++)
                {
                    line[column] = initialValue;
                }
            }

            result[row] = line;
        }

        return result;
    }
}
