using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    /// <summary>
    /// Класс для построения правил сортировке в таблице свойств грида
    /// </summary>
    internal static class BranelorPropertySortingRuleBuilder
    {
        /// <summary>
        /// Lists property names grouped by prefix, in the order of signs, and within a group in
        /// collection order. Matching ignores case. A property matching several prefixes appears
        /// once for each, and properties matching none are left out.
        /// </summary>
        public static string[] BuildSortingRule(PropertyDescriptorCollection objInfo, string[] signs)
        {
            List<string> rules = new List<string>();

            //Перебираем коллекцию по маркерам с начала списка
            for (int i = 0; i < signs.Length; ++i)
            {
                //Перебираем свойства для сравнения/сортировки
                for (int j = 0; j < objInfo.Count; ++j)
                {
                    if (objInfo[j].Name.StartsWith(signs[i], StringComparison.OrdinalIgnoreCase))
                    {
                        rules.Add(objInfo[j].Name);
                    }
                }
            }
            return rules.ToArray();
        }
    }
}
