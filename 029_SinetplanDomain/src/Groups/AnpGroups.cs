/*
 * Keeps the XML-serializable list of group projects. Add takes an IAnpProject but stores it as an
 * AnpProject. It skips a group that is already present and any group whose GroupInfo name and
 * version both equal those of a stored one. Clear detaches each project from its grouped device
 * before emptying the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.Groups
{
   [Serializable]
   [XmlRoot(ElementName = "Groups")]
   public class AnpGroups : AnpBase
   {
      private SerializableCollection<AnpProject> groupList;

      public AnpGroups() => GroupList = new SerializableCollection<AnpProject>();

      [XmlElement(ElementName = "GroupList")]
      public SerializableCollection<AnpProject> GroupList
      {
         get => groupList;
         set
         {
            groupList = value;
            OnPropertyChanged(nameof(GroupList));
         }
      }

      public void AddRange(IEnumerable<IAnpProject> groups)
      {
         foreach (IAnpProject group in groups)
         {
            Add(group);
         }
      }

      public void Add(IAnpProject group)
      {
         // Both group.GroupInfo and the stored projects' GroupInfo are dereferenced, so a null
         // GroupInfo throws here.
         if (!GroupList.Contains(group) &&
             !GroupList.Any(p => p.GroupInfo.Name == group.GroupInfo.Name && p.GroupInfo.Version == group.GroupInfo.Version))
         {
            // The cast throws InvalidCastException for an IAnpProject that is not an AnpProject.
            GroupList.Add((AnpProject)group);
         }
      }

      public void Remove(IAnpProject group)
      {
         if (GroupList.Contains(group))
         {
            GroupList.Remove((AnpProject)group);
         }
      }

      public void Clear()
      {
         foreach (AnpProject project in GroupList)
         {
            // Breaks the link on both sides: the device loses its group, and the project loses its
            // device.
            if (project.GroupedDevice != null)
            {
               project.GroupedDevice.Group = null;
            }

            project.GroupedDevice = null;
         }
         GroupList.Clear();
      }
   }
}
