namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Helper functions for working with the properties of several selected objects.
    /// </summary>
    internal static class BranelorPropertyManager
    {
        /// <summary>
        /// Determines of the Property is Common Between Objects
        /// </summary>
        /// <param name="multiselect"></param>
        /// <param name="property"></param>
        /// <param name="resultAnalogs"></param>
        /// <returns></returns>
        public static Boolean IsPropertyCommon(Boolean multiselect, PropertyDescriptor property, Object ownerProperty, Object[] owners, ref List<PropertyDescriptor> resultAnalogs, int nestedLevel)
        {
            // With a single selection the property is common by definition.
            if (!multiselect)
            {
                resultAnalogs.Add(property);
                return true;
            }

            int matches = 0;
            for (int i = 0; i < owners.Length; i++)
            {
                PropertyDescriptorCollection collection = TypeDescriptor.GetProperties(owners[i]);
                for (int x = 0; x < collection.Count; x++)
                {
                    PropertyDescriptor pd = collection[x];

                    // A match needs the same name and the same converted value type. Only the
                    // first match per owner counts, so each owner adds at most one descriptor.
                    if (BranelorTypeConverterManager.GetType(pd, owners[i]) == BranelorTypeConverterManager.GetType(property, ownerProperty) &&
                        collection[x].Name == property.Name)
                    {
                        resultAnalogs.Add(pd);
                        matches++;
                        break;
                    }
                }
            }

            if (matches == owners.Length)
            {
                return true;
            }
            else
            {
                // On failure the caller's list is replaced by null, not emptied; any analogs
                // already added are discarded.
                resultAnalogs = null;
                return false;
            }
        }

        /// <summary>
        /// Returns the property category if any for the given properties.
        /// </summary>
        /// <param name="propertyes"></param>
        /// <returns></returns>
        public static String GetCategory(List<PropertyDescriptor> propertyes)
        {
            for (int i = 0; i < propertyes.Count; i++)
            {
                // Category is never null on a PropertyDescriptor. The first non-empty category in
                // list order wins.
                String Text = propertyes[i].Category.ToString();

                if (Text != null && Text != "")
                {
                    return Text;

                }
            }

            return null;
        }

        /// <summary>
        /// Returns the property editor if any for the given properties.
        /// </summary>
        /// <param name="propertyes"></param>
        /// <param name="editorBaseType"></param>
        /// <returns></returns>
        public static Object GetEditor(List<PropertyDescriptor> propertyes, Type editorBaseType)
        {
            for (int i = 0; i < propertyes.Count; i++)
            {
                object Editor = propertyes[i].GetEditor(editorBaseType);
                if (Editor != null)
                {
                    return Editor;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the property editor index for the given properties.
        /// </summary>
        /// <param name="propertyes"></param>
        /// <param name="editorBaseType"></param>
        /// <returns></returns>
        public static int GetEditorIndex(List<PropertyDescriptor> propertyes, Type editorBaseType)
        {
            for (int i = 0; i < propertyes.Count; i++)
            {
                object Editor = propertyes[i].GetEditor(editorBaseType);
                if (Editor != null)
                {
                    return i;
                }
            }

            // Returns 0 both when the first descriptor has the editor and when none has one; call
            // GetEditor to tell these apart.
            return 0;
        }

        /// <summary>
        /// Determines if a Property Is ReadOnly based off of the Property[] array
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public static Boolean IsReadOnly(ref PropertyDescriptor[] properties)
        {
            // If any selected object's property is read-only, the whole multi-selection is treated
            // as read-only.
            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].IsReadOnly == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets The Description Of a Property, based off of the Property Description Array
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public static String Description(ref PropertyDescriptor[] properties)
        {
            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].Description != null && properties[i].Description != "")
                {
                    return properties[i].Description;
                }
            }

            // Returns an empty string, not null, when no descriptor has a description.
            return "";
        }
    }
}
