/*
 * Returns an enum value's DescriptionAttribute text if that is the first attribute on its field,
 * and otherwise the value's name.
 */
namespace LannoRio.Pellalix.Engine.General
{
    public class EnumUtilities
    {
        public static string GetEnumDescription(object enumObj)
        {
            // enumObj must be non-null and equal to a declared member, because GetField looks up
            // the field by the name that ToString produces.
            var fieldInfo = enumObj.GetType().GetField(enumObj.ToString());

            object[] attribArray = fieldInfo.GetCustomAttributes(false);

            if (attribArray.Length == 0)
            {
                return enumObj.ToString();
            }
            else
            {
                System.ComponentModel.DescriptionAttribute attrib = attribArray[0] as System.ComponentModel.DescriptionAttribute;
                if (attrib != null)
                    return attrib.Description;
                return enumObj.ToString();
            }
        }
    }
}
