using System;

/// <summary>
/// Formula config.
/// </summary>
[Serializable]
public class FormulaConfig
{
    /// <summary>
    /// Gets the type of the formula.
    /// </summary>
    /// <value>The type.</value>
    public FormulaType Formula;
    /// <summary>
    /// Gets the formula coeficients.
    /// </summary>
    /// <value>The coefs.</value>
    public float[] Coefs;

    /// <summary>
    /// Gets a value indicating whether this instance uses <see cref="Table"/>
    /// </summary>
    public bool UseTable;
    /// <summary>
    /// Gets the table.
    /// </summary>
    /// <value>The table.</value>
    public float[] Table;

    /// <summary>
    /// Initializes a new instance of the <see cref="FormulaConfig"/> class.
    /// </summary>
    public FormulaConfig()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FormulaConfig"/> class with specified parameters.
    /// </summary>
    /// <param name="formula">Formula type</param>
    /// <param name="coefs">Coefs</param>
    public FormulaConfig(FormulaType formula, float[] coefs)
    {
        Formula = formula;
        Coefs = coefs;
    }

    #region Logic

    /// <summary>
    /// Gets the value by the specific level.
    /// </summary>
    /// <param name="level">Level.</param>
    /// <returns>The value</returns>
    public float GetValue(float level)
    {
        if (UseTable)
        {
            // Индексация в массиве начинается с 0. Уровни в игре с 1

            // Как правило, массив бывает меньше, чем максимальный уровень игры (из-за того, что в игре, тупо, увеличение 
            // характеристик кончается)

            // В тех случаях, которые получить значения по формуле можно, четко используем формулу (для более точной формулы)
            // Если же его нельзя получить по формуле, считаем, что для этого уровня я задал какое-то отличающееся от 
            // разницы предыдущих уровней значение, значит я использую значение последнего уровня
            int index = (int)UnityEngine.Mathf.Clamp(level - 1, 0, Table.Length - 1);

            // Cообщаем об этом в editor
            if ((level - 1) != index)
                UnityEngine.Debug.LogWarning("Max level = " + index + "(" + (level - 1) +") / " + Table.Length);

            return Table[index];
        }

        return ConfigHelper.GetValue(level, this);
    }

    /// <summary>
    /// Gets the accumulated value according formula for the specified level.
    /// </summary>
    /// <param name="level">Level.</param>
    /// <returns>The value.</returns>
    public float GetSumm(int level)
    {
        float result = 0f;

        for (int i = 1; i <= level; i++)
            result += GetValue(i);

        return result;
    }

    public int MaxTableLevel
    {
        get
        {
            return Table.Length;
        }
    }

    #endregion
    #region Initialize

    /// <summary>
    /// Initialize config.
    /// </summary>
    /// <returns><c>true</c>, if initialize was successed, <c>false</c> otherwise.</returns>
    public bool Initialize()
    {
        if (UseTable)
        {
            return Table != null && Table.Length > 0;
        }
        else
        {
            int requiredCoefCount = ConfigHelper.GetRequiredCoefCount(Formula);
            if (requiredCoefCount == 0)
            {
                return Coefs == null;
            }
            else
            {
                return Coefs.Length == requiredCoefCount;
            }
        }
    }

    /// <summary>
    /// Проверяет что конфиг может обеспечить достижение нужного уровня
    /// </summary>
    /// <param name="reqLevel"></param>
    /// <returns></returns>
    public bool CheckLevel(int reqLevel)
    {
        if (!UseTable)
            return true;

        return Table.Length >= reqLevel;
    }

    #endregion
}
