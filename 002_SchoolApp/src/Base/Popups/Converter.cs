/*
 * Turns class and pupil data into a two-level filter tree and reads the user's choice back out of
 * it. Each class becomes a group, and its pupils become the group's items. GetSelectedElement
 * reports the chosen group or pupil. GetSelectedClassID then turns that choice into a class id by
 * looking up the group that contains the chosen pupil.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SchoolApp.Shared.Models;

namespace SchoolApp.Base.Popups
{
    public static class Converter
    {
        /// <summary>
        /// Each class becomes a Class-type group whose GroupType is the class grade. Each pupil
        /// becomes an unselected Pupil-type item named last name, then a space, then first name.
        /// The output keeps the input order.
        /// </summary>
        public static List<GroupFilterModel> ToGroupFilterModelList(this List<ClassPupilModel> models)
        {
            return models.Select(x => new GroupFilterModel()
            {
                GroupId = x.ClassID,
                GroupType = x.Grade,
                Name = x.Name,
                GroupFilterType = GroupFilterType.Class,
                GroupFilterItemModels = x.PupilList.Select(p => new GroupFilterItemModel()
                {
                    Name = $"{p.LastName} {p.FirstName}",
                    IsSelected = false,
                    ItemId = p.ID,
                    GroupFilterType = GroupFilterType.Pupil
                }).ToList()
            }).ToList();
        }

        /// <summary>
        /// Groups are checked first and items second, so a selected pupil overrides a selected
        /// group. Only the first selected match of each kind counts. The result is null when
        /// nothing is selected.
        /// </summary>
        public static SelectedGroupFilterModel GetSelectedElement(this List<GroupFilterModel> items)
        {
            SelectedGroupFilterModel result = null;

            var group = items.FirstOrDefault(x => x.IsSelected);

            if(group != null)
            {
                result = new SelectedGroupFilterModel()
                {
                    Id = group.GroupId,
                    Name = group.Name,
                    Type = group.GroupFilterType
                };
            }

            // Flattens the items of all groups in group order, so the first selected pupil is
            // found across every class.
            var element = items.SelectMany(x => x.GroupFilterItemModels).FirstOrDefault(x => x.IsSelected);

            if(element != null)
            {
                result = new SelectedGroupFilterModel()
                {
                    Id = element.ItemId,
                    Name = element.Name,
                    Type = element.GroupFilterType
                };
            }

            return result;
        }

        /// <summary>
        /// For a class selection the Id is already the class id. For a pupil it is the GroupId of
        /// the first group whose items contain that pupil id.
        /// </summary>
        public static int GetSelectedClassID(this List<GroupFilterModel> items, SelectedGroupFilterModel selected)
        {
            var result = selected.Id;

            if(selected.Type == GroupFilterType.Pupil)
            {
                result = items.FirstOrDefault(x => x.GroupFilterItemModels.Any(p => p.ItemId == selected.Id)).GroupId;
            }

            return result;
        }
    }

    /// <summary>
    /// Holds the id, display name and kind of the single group or pupil chosen in the tree.
    /// </summary>
    public class SelectedGroupFilterModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public GroupFilterType Type { get; set; }
    }
}
