namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// This class just or Simply Manages the Type Converters For PDC
    /// </summary>
    internal static class BranelorTypeConverterManager
    {
        /// <summary>
        /// This Class Automatically The Typeconverter
        /// </summary>
        /// <param name="property">Propertydescriptor</param>
        /// <param name="propertyOwner">p</param>
        /// <returns></returns>
        private static object GetValue(PropertyDescriptor property, object propertyOwner)
        {
            // With no converter the raw value comes back unchanged; a null owner is passed
            // straight to the descriptor.
            TypeConverter typeConverter = property.Converter;
            if (typeConverter == null)
                return property.GetValue(propertyOwner);

            // Only when the converter accepts the declared property type is the value run through
            // ConvertFrom, so the caller gets the converter's form of it. A null value stays null
            // and is not converted.
            if (typeConverter.CanConvertFrom(property.PropertyType))
            {
                object Value = property.GetValue(propertyOwner);
                return Value != null ? typeConverter.ConvertFrom(Value) : null;
            }
            else
            {
                return property.GetValue(propertyOwner);
            }
        }

        /// <summary>
        /// This Function Sets the Property
        /// </summary>
        /// <param name="property">Propertydescriptor</param>
        /// <param name="propertyOwner">p</param>
        private static Boolean SetVavue(PropertyDescriptor property, object propertyOwner, object val)
        {
            // Mirrors GetValue. Any exception from the converter or the setter is swallowed and
            // reported as false.
            TypeConverter typeConverter = property.Converter;
            if (typeConverter == null)
            {
                try
                {
                    property.SetValue(propertyOwner, val);
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }

            try
            {
                // CanConvertTo is asked for the declared property type, so val is converted into
                // that type before it is stored; otherwise it is stored as given.
                if (typeConverter.CanConvertTo(property.PropertyType))
                {
                    property.SetValue(propertyOwner, typeConverter.ConvertTo(val, property.PropertyType));
                }
                else
                {
                    property.SetValue(propertyOwner, val);
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This function Goes Grabs the Type From the Property of a Type converter object
        /// </summary>
        /// <param name="property">Propertydescriptor</param>
        /// <param name="propertyOwner">p</param>
        public static Type GetType(PropertyDescriptor property, object propertyOwner)
        {
            TypeConverter typeConverter = property.Converter;
            if (typeConverter == null)
                return property.PropertyType;

            // The type is taken from the converted value, so two properties with the same declared
            // type can still differ here. A null value falls back to the declared type.
            if (typeConverter.CanConvertFrom(property.PropertyType))
            {
                object Value = property.GetValue(propertyOwner);
                return Value != null ? typeConverter.ConvertFrom(Value).GetType() : property.PropertyType;
            }
            else
                return property.PropertyType;
        }

        /// <summary>
        /// This function takes in A List Of Property And Object Owners And Grabs the Properties
        /// </summary>
        /// <param name="properties">List Of PropertyDescriptors</param>
        /// <param name="propertyOwners"></param>
        public static Object GetValue(PropertyDescriptor[] properties, object[] propertyOwners)
        {
            // properties and propertyOwners are paired by index, and properties must be at least
            // as long as propertyOwners. The first non-null value wins, so a mixed selection shows
            // the value of the earliest owner that has one. An empty or all-null selection returns
            // null.
            for (int count = 0; count < propertyOwners.Length; count++)
            {
                object value = GetValue(properties[count], propertyOwners[count]);
                if (value != null)
                    return value;
            }

            return null;
        }

        /// <summary>
        /// This function takes in A List Of Property And Object Owners And Grabs the Values
        /// </summary>
        /// <param name="properties">List Of PropertyDescriptors</param>
        /// <param name="propertyOwners"></param>
        public static Object[] GetValues(PropertyDescriptor[] properties, object[] propertyOwners)
        {
            // One slot per owner, in owner order; a slot is null when that owner's value is null.
            Object[] list = new Object[propertyOwners.Length];

            for (int count = 0; count < propertyOwners.Length; count++)
            {
                list[count] = GetValue(properties[count], propertyOwners[count]);
            }

            return list;
        }

        /// <summary>
        /// This function Sets all the Values of the Properties
        /// </summary>
        /// <param name="properties">List Of PropertyDescriptors</param>
        /// <param name="propertyOwners"></param>
        public static Boolean[] SetVavues(PropertyDescriptor[] properties, object[] propertyOwners, Object val)
        {
            // Every owner gets the same val. A failure on one owner does not stop the others; each
            // result is recorded at the same index as its owner.
            Boolean[] valList = new Boolean[propertyOwners.Length];

            for (int i = 0; i < propertyOwners.Length; i++)
            {
                if (!SetVavue(properties[i], propertyOwners[i], val))
                    valList[i] = false;
                else
                    valList[i] = true;
            }

            return valList;
        }
    }

}
