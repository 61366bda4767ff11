using System;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;

namespace Melderex.EnumsExtensions
{
    public static class EnumUtils
    {
        public static string GetDescription(this Enum en)
        {
            try
            {
                // Get Type instance from Enum
                Type type = en.GetType();

                // Get MemberInfo instance from Type instance
                MemberInfo[] memberInfo = type.GetMember(en.ToString());

                // if MemberInfo array has element and size is greater than 0
                if (memberInfo != null && memberInfo.Length > 0)
                {
                    // Get all the attached attributes to Enum
                    object[] attributes = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                    // if attributes has attached attribute
                    if (attributes != null && attributes.Length > 0)
                    {
                        // Return description of very first attached attribue
                        return ((DescriptionAttribute)attributes[0]).Description;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

            // Return the enum name
            return en.ToString();
        }
    }
}
