/*
 * Gives each instance an integer ID drawn from one static counter shared by every IDObject.
 */
using System;

/// <summary>
/// Объект с идентификатором
/// </summary>
public class IDObject : IObject
{

    // ====================================================================================== //

    private int _GUID;
    /// <summary>
    /// Это свойство возвращает ID игрового объекта
    /// </summary>
    public int GUID { get { return _GUID; } }


    // ====================================================================================== //

    public static int GetID()
    {
        // Increments before returning, so the first ID issued is 1 and this method never hands out
        // 0.
        Guid++;
        return Guid;
    }

    // ====================================================================================== //

    public IDObject()
    {
        // Fixed at construction; GetID can also be called on its own, which uses up an ID without
        // creating an object.
        this._GUID = IDObject.GetID();
    }

    // ====================================================================================== //

    private static int Guid = 0;

    // ====================================================================================== //
}
