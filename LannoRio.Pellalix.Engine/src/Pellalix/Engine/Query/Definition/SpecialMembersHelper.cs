/*
 * Builds lists of special members by reading the SpecialMemberAttribute on each SpecialMembers
 * enum value, then answers lookups against them. Six static lists are filled once, on first use of
 * the helper: ordinary, column-based (support) and both together, each with and without obsolete
 * entries. Every lookup searches the lists that keep obsolete entries, so obsolete members still
 * resolve even though the Active lists omit them. Column-based members are matched as suffixes of
 * a longer unique name, which GetUniqueNameBasedOnColumn builds by inserting the member's unique
 * name before a closing bracket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LannoRio.Pellalix.Engine.Query.Definition;
using SpecialMember = Pellalix.Engine.Query.Definition.SpecialMember;

namespace Pellalix.Engine.Query.Definition
{
    /// <summary>
    /// Put on SpecialMembers enum values. Values without it never reach any list in
    /// SpecialMembersHelper. Only the unique name is required; the friendly name defaults to it
    /// without its '_' characters, everything else to null, Ordinary and not obsolete.
    /// </summary>
    public class SpecialMemberAttribute : Attribute
    {
        public string UniqueName { get; }

        public string FriendlyName { get; }

        public string WhatItDoes { get; set; }

        public string Description { get; set; }

        public string Usage { get; set; }

        public string ExampleCode { get; set; }

        public string ExampleCodeDax { get; set; }

        /// <summary>
        /// Decides which lists take the member: Ordinary goes to the ordinary lists, ForSupport to
        /// the support lists, Both to both, and every type to the IncludingSupport lists.
        /// </summary>
        public SpecialMemberType SpecialMemberType { get; }

        /// <summary>
        /// Obsolete members are left out of the three Active lists but kept in the other three,
        /// which all lookups use.
        /// </summary>
        public bool Obsolete { get; }

        /// <summary>
        /// Definition, Example and UsageExample read and write WhatItDoes, ExampleCode and
        /// ExampleCodeDax, so setting either name on an attribute fills the same value.
        /// </summary>
        public string Definition { get => WhatItDoes; set => WhatItDoes = value; }

        public string Example { get => ExampleCode; set => ExampleCode = value; }

        public string UsageExample { get => ExampleCodeDax; set => ExampleCodeDax = value; }

        /// <summary>
        /// Trim runs before the main constructor, so a null uniqueName throws here. Trim strips
        /// underscores only at either end, so '__Total__' gets the friendly name 'Total'.
        /// </summary>
        public SpecialMemberAttribute(string uniqueName) : this(uniqueName, uniqueName.Trim('_')) { }

        /// <summary>
        /// Uses the same friendly-name default as the one-argument form and sets only the member
        /// type; the other texts stay null and the member is not obsolete.
        /// </summary>
        public SpecialMemberAttribute(string uniqueName, SpecialMemberType specialMemberType) : this(uniqueName, uniqueName.Trim('_'), specialMemberType: specialMemberType) { }

        public SpecialMemberAttribute(
            string uniqueName, string friendlyName,
            string whatItDoes = null, string description = null, string usage = null, string exampleCode = null,
            string exampleCodeDax = null,
            SpecialMemberType specialMemberType = SpecialMemberType.Ordinary,
            bool obsolete = false
        )
        {
            UniqueName         = uniqueName;
            FriendlyName       = friendlyName;
            WhatItDoes         = whatItDoes;
            Description        = description;
            Usage              = usage;
            ExampleCode        = exampleCode;
            ExampleCodeDax     = exampleCodeDax;
            SpecialMemberType  = specialMemberType;
            Obsolete           = obsolete;
        }
    }

    public static class SpecialMembersHelper
    {
        /// <summary>
        /// Each field calls GetAllSpecialMembers on its own, so the order in which these static
        /// fields initialise does not matter.
        /// </summary>
        public static IList<SpecialMember> SpecialMembersActive           = GetAllSpecialMembers(false);
        public static IList<SpecialMember> SpecialMembersForSupportActive = GetAllSpecialMembers(true);
        public static IList<SpecialMember> SpecialMembersIncludingSupportActive = GetAllSpecialMembers(null);

        /// <summary>
        /// These three keep obsolete members and back every lookup below.
        /// </summary>
        public static IList<SpecialMember> SpecialMembers           = GetAllSpecialMembers(false, true);
        public static IList<SpecialMember> SpecialMembersForSupport = GetAllSpecialMembers(true, true);
        public static IList<SpecialMember> SpecialMembersIncludingSupport = GetAllSpecialMembers(null, true);

        public static bool IsUniqueNameSpecialMember(string uniqueName)
        {
            // True when the name equals an ordinary unique name exactly, or when it ends with a
            // support member's unique name, either at the very end or just before a closing
            // bracket. For example, with a support member '_Y', both 'Col_Y' and '[Col_Y]' match.
            // A null name reaches EndsWith and throws when there is no exact match and the support
            // list is not empty.
            return SpecialMembers.Any(x => x.UniqueName == uniqueName) ||
                   SpecialMembersForSupport.Any(x => uniqueName.EndsWith(x.UniqueName)) ||
                   SpecialMembersForSupport.Any(x => uniqueName.EndsWith(x.UniqueName + "]"));
        }

        public static bool IsUniqueNameSpecialMemberBasedOnColumn(string uniqueName)
        {
            // Runs the same suffix test but skips the exact ordinary match, so it accepts names
            // ending the way GetUniqueNameBasedOnColumn builds them.
            return SpecialMembersForSupport.Any(x => uniqueName.EndsWith(x.UniqueName)) ||
                   SpecialMembersForSupport.Any(x => uniqueName.EndsWith(x.UniqueName + "]"));
        }

        public static string GetUniqueName(SpecialMembers specialMember)
        {
            // Searches every value that has the attribute, obsolete ones included, so it returns
            // null only for enum values without the attribute.
            return SpecialMembersIncludingSupport.SingleOrDefault(x => x.Id == specialMember)?.UniqueName;
        }

        public static string GetUniqueNameForFriendlyName(string friendlyName)
        {
            // Searches ordinary members only, obsolete ones included. SingleOrDefault returns null
            // when nothing matches and throws InvalidOperationException when two members share the
            // friendly name.
            return SpecialMembers.SingleOrDefault(x => x.FriendlyName == friendlyName)?.UniqueName;
        }

        public static SpecialMember GetSpecialMemberForUniqueName(string uniqueName)
        {
            // Members typed ForSupport alone are not found here.
            return SpecialMembers.SingleOrDefault(x => x.UniqueName == uniqueName);
        }

        public static string GetUniqueNameBasedOnColumnForFriendlyName(string friendlyName)
        {
            return SpecialMembersForSupport.SingleOrDefault(x => x.FriendlyName == friendlyName)?.UniqueName;
        }

        public static SpecialMember GetSpecialMemberBasedOnColumnForUniqueName(string uniqueName)
        {
            // Needs the member's own unique name, not a column name carrying it as a suffix.
            return SpecialMembersForSupport.SingleOrDefault(x => x.UniqueName == uniqueName);
        }

        public static string GetUniqueNameBasedOnColumn(SpecialMember specialMember, string uniqueName)
        {
            int positionToInsert = uniqueName.Length;
            // Inserts the name inside the closing bracket so the result still ends with ']'. For
            // example, '[Sales].[Amount]' with '_Y' gives '[Sales].[Amount_Y]', while 'Amount'
            // becomes 'Amount_Y'.
            if (uniqueName.EndsWith("]"))
            {
                positionToInsert = uniqueName.Length - 1;
            }

            return uniqueName.Insert(positionToInsert, specialMember.UniqueName);
        }

        /// <summary>
        /// Converts each attributed enum value, in the order Enum.GetValues returns them. isSupport
        /// true keeps ForSupport and Both, false keeps Ordinary and Both, and null keeps every
        /// attributed value whatever its type. Obsolete members are then removed unless
        /// includeObsolete is set.
        /// </summary>
        private static IList<SpecialMember> GetAllSpecialMembers(bool? isSupport = false, bool includeObsolete = false)
        {
            List<SpecialMember> specialMembers = new List<SpecialMember>();
            foreach (SpecialMembers specialMember in Enum.GetValues(typeof(SpecialMembers)))
            {
                // Looks up the enum field by name so its attributes can be read; a value with no
                // matching field is skipped.
                MemberInfo memberInfo = typeof(SpecialMembers).GetMember(specialMember.ToString()).FirstOrDefault();
                if (memberInfo != null)
                {
                    SpecialMemberAttribute attribute =
                        (SpecialMemberAttribute) memberInfo.GetCustomAttributes(
                            typeof(SpecialMemberAttribute), false).FirstOrDefault();

                    if (attribute != null)
                    {
                        if (isSupport != null)
                        {
                            if (isSupport.Value)
                            {
                                if (attribute.SpecialMemberType == SpecialMemberType.ForSupport ||
                                    attribute.SpecialMemberType == SpecialMemberType.Both)
                                {
                                    specialMembers.Add(
                                        new SpecialMember
                                        {
                                            Id = specialMember,
                                            UniqueName = attribute.UniqueName,
                                            FriendlyName = attribute.FriendlyName,
                                            WhatItDoes = attribute.WhatItDoes,
                                            Description = attribute.Description,
                                            Usage = attribute.Usage,
                                            ExampleCode = attribute.ExampleCode,
                                            ExampleCodeDax = attribute.ExampleCodeDax,
                                            SpecialMemberType = attribute.SpecialMemberType,
                                            Obsolete = attribute.Obsolete
                                        });
                                }
                            }

                            // Both branches test the same flag, so at most one of them runs for a
                            // given call and a Both member is never added twice to one list.
                            if (!isSupport.Value)
                            {
                                if (attribute.SpecialMemberType == SpecialMemberType.Ordinary ||
                                    attribute.SpecialMemberType == SpecialMemberType.Both)
                                {
                                    specialMembers.Add(
                                        new SpecialMember
                                        {
                                            Id = specialMember,
                                            UniqueName = attribute.UniqueName,
                                            FriendlyName = attribute.FriendlyName,
                                            WhatItDoes = attribute.WhatItDoes,
                                            Description = attribute.Description,
                                            Usage = attribute.Usage,
                                            ExampleCode = attribute.ExampleCode,
                                            ExampleCodeDax = attribute.ExampleCodeDax,
                                            SpecialMemberType = attribute.SpecialMemberType,
                                            Obsolete = attribute.Obsolete
                                        });
                                }
                            }
                        }
                        else
                        {
                            // With isSupport null no type filter applies.
                            specialMembers.Add(
                                new SpecialMember
                                {
                                    Id = specialMember,
                                    UniqueName = attribute.UniqueName,
                                    FriendlyName = attribute.FriendlyName,
                                    WhatItDoes = attribute.WhatItDoes,
                                    Description = attribute.Description,
                                    Usage = attribute.Usage,
                                    ExampleCode = attribute.ExampleCode,
                                    ExampleCodeDax = attribute.ExampleCodeDax,
                                    SpecialMemberType = attribute.SpecialMemberType,
                                    Obsolete = attribute.Obsolete
                                });
                        }
                    }
                }
            }

            if (!includeObsolete)
            {
                specialMembers = specialMembers.Where(x => !x.Obsolete).ToList();
            }

            return specialMembers;
        }

        public static string GetExampleCodeForDocTypesInTiles(LannoRio.Pellalix.Engine.Query.Definition.QueryDefinition queryDefinition)
        {
            // Writes a CASE template with one WHEN/THEN pair per row element; each THEN holds
            // placeholder text for the user to replace.
            var sb = new System.Text.StringBuilder();

            sb.AppendLine("CASE");

            // Prefers the default alternative axis for rows and falls back to YAxis when there is
            // none. SingleOrDefault throws InvalidOperationException when more than one rows axis
            // is marked default.
            LannoRio.Pellalix.Engine.Query.Definition.AlternativeAxis alternativeAxisToUse = queryDefinition.AlternativeAxes
                .SingleOrDefault(x => x.ValidFor == LannoRio.Pellalix.Engine.Query.Definition.ValidAxisType.Rows && x.IsDefault);
            if (alternativeAxisToUse != null)
            {
                foreach (LannoRio.Pellalix.Engine.Query.Definition.QueryDefinitionBaseElement element in alternativeAxisToUse.Items)
                {
                    // For example, hierarchy [H] with element [H].[A] gives 'WHEN
                    // [H].CurrentMember is [H].[A]'.
                    sb.AppendLine($"\tWHEN {element.Hierarchy}.CurrentMember is {element.UniqueName}");
                    sb.AppendLine($"\tTHEN '<Enter DocTypeId here!>'");
                }
            }
            else
            {
                foreach (LannoRio.Pellalix.Engine.Query.Definition.QueryDefinitionBaseElement element in queryDefinition.YAxis.Elements)
                {
                    sb.AppendLine($"\tWHEN {element.Hierarchy}.CurrentMember is {element.UniqueName}");
                    sb.AppendLine($"\tTHEN '<Enter DocTypeId here!>'");
                }
            }

            // The explicit '\n' plus AppendLine's own newline leaves a blank line before END. With
            // no elements, the output is just CASE, ELSE null, a blank line and END.
            sb.AppendLine("\tELSE null\n");

            sb.AppendLine("END");

            return sb.ToString();
        }

        public static string GetExampleCodeForDocTypesInTiles(LannoRio.Pellalix.Engine.Query.Definition.DaxQueryDefinition queryDefinition)
        {
            return "<Not yet implemented>";
        }
    }
}
