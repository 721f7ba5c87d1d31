/*
 * Converts Vector3 values to and from semicolon-separated text and wraps angles into the 0 to 360
 * range.
 */
using UnityEngine;

public static class TypeConverter
{
    public static Vector3 StringToVector3(string source)
    {
        string[] temp = source.Split(';');
        return new Vector3(
                float.Parse(temp[0]),
                float.Parse(temp[1]),
                float.Parse(temp[2])
        );
    }

    public static string Vector3ToString(Vector3 source)
    {
        return source.x + ";" + source.y + ";" + source.z;
    }
    /// Приводит значение угла к выбранному диапазону 0-360
    public static float GetBorderAngle(float angle)
    {
        float result = angle % 360;
        // % keeps the dividend's sign, so -30 % 360 gives -30, and adding 360 yields 330.
        if (result < 0)
        {
            result += 360;
        }
        return result;
    }
}
