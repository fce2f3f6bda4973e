/*
 * Builds display strings for an officer from last name, first name, title and badge.
 * RepositoryFormat puts the title first. The three Reverse methods put the last name first and
 * skip any part that is null or empty, so no separators are left doubled or dangling. A part that
 * is only whitespace still counts.
 */
using System.Collections.Generic;
using System.Linq;

namespace SyriRio.Elx
{
    public class OfficerNameFormatter
    {
        /// <summary>
        /// Null parts format as empty. Only the outer spaces are trimmed, so title "Chief", first
        /// "" and last "Doe" give "Chief  Doe".
        /// </summary>
        public static string RepositoryFormat(string lastName, string firstName, string title)
        {
            return string.Format("{0} {1} {2}", title, firstName, lastName).Trim();
        }

        /// <summary>
        /// ("Doe","Jane","Sgt","123") gives "Doe, Jane, Sgt". All-empty parts give "".
        /// </summary>
        public static string ReverseWithCommas(string lastName, string firstName, string title, string badgeId)
        {
            var listBuild = new List<string>();
            if (!string.IsNullOrEmpty(lastName))
            {
                listBuild.Add(lastName);
            }
            if (!string.IsNullOrEmpty(firstName))
            {
                listBuild.Add(firstName);
            }
            if (!string.IsNullOrEmpty(title))
            {
                listBuild.Add(title);
            }
            // The badge stands in only when no name or title part was added. ("","","","123")
            // gives "123".
            if (!string.IsNullOrEmpty(badgeId) && !listBuild.Any())
            {
                listBuild.Add(badgeId);
            }

            var finalName = string.Empty;
            if (listBuild.Any())
            {
                // Aggregate joins the parts left to right with ", "; the Any check above keeps
                // Aggregate away from an empty list.
                finalName = listBuild.Select(o => o)
                    .Aggregate((current, nameField) => current + ", " + nameField);
            }
            return finalName;
        }

        /// <summary>
        /// Always adds the badge when it is present. ("Doe","Jane","Sgt","123") gives "Doe, Jane,
        /// Sgt, 123".
        /// </summary>
        public static string ReverseWithCommasAndBadge(string lastName, string firstName, string title,
            string badgeId)
        {
            var listBuild = new List<string>();
            if (!string.IsNullOrEmpty(lastName))
            {
                listBuild.Add(lastName);
            }
            if (!string.IsNullOrEmpty(firstName))
            {
                listBuild.Add(firstName);
            }
            if (!string.IsNullOrEmpty(title))
            {
                listBuild.Add(title);
            }
            if (!string.IsNullOrEmpty(badgeId))
            {
                listBuild.Add(badgeId);
            }

            var finalName = string.Empty;
            if (listBuild.Any())
            {
                finalName = listBuild.Select(o => o)
                    .Aggregate((current, nameField) => current + ", " + nameField);
            }
            return finalName;
        }

        /// <summary>
        /// Uses the same rules as ReverseWithCommas but joins with single spaces:
        /// ("Doe","Jane","","9") gives "Doe Jane".
        /// </summary>
        public static string ReverseNoCommas(string lastName, string firstName, string title, string badgeId)
        {
            var listBuild = new List<string>();
            if (!string.IsNullOrEmpty(lastName))
            {
                listBuild.Add(lastName);
            }
            if (!string.IsNullOrEmpty(firstName))
            {
                listBuild.Add(firstName);
            }
            if (!string.IsNullOrEmpty(title))
            {
                listBuild.Add(title);
            }
            if (!string.IsNullOrEmpty(badgeId) && !listBuild.Any())
            {
                listBuild.Add(badgeId);
            }
           
            var finalName = string.Empty;
            if (listBuild.Any())
            {
                finalName = listBuild.Select(o => o)
                    .Aggregate((current, nameField) => current + " " + nameField);
            }
            return finalName;
        }
    }
}
