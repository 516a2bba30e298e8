using System.Collections.Generic;
using System.Collections.ObjectModel;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Machines.DhTables
{
    /// <summary>
    ///     This class holds all information about the kinematic chain (robot) such as first link, last link, (all) links,
    ///     positions of all link, base position, ...
    /// </summary>
    public class DhTable
    {
        /// <summary>
        /// A new table starts with no joints and a home position of length 0, so the rule below
        /// holds from the start.
        /// </summary>
        public DhTable()
        {
            Joints = new ObservableCollection<DhLink>();
            // HomePosition must always have one entry per joint. Every add and remove method
            // resizes it to Joints.Count.
            HomePosition = new JointSet(0);
        }

        /// <summary>
        ///     The list of all links belonging to the robot.
        /// </summary>
        public ObservableCollection<DhLink> Joints { get; }

        /// <summary>
        ///     Home Position of the <see cref="Machines.SerialRobot"/>
        /// </summary>
        public JointSet HomePosition { get; set; }

        /// <summary>
        ///     Adds a new link to the <see cref="Joints" /> list.
        /// </summary>
        /// <param name="dhLink">The link to add.</param>
        public void AddJoint(DhLink dhLink)
        {
            // Resize is applied to a clone of the current home position, not to the set held
            // before, and the result is stored back.
            Joints.Add(dhLink);
            HomePosition = HomePosition.Clone().Resize(Joints.Count);
        }

        /// <summary>
        ///     Adds a new range of links to the end of the <see cref="Joints" /> list.
        /// </summary>
        /// <param name="dhJoints">The list to add.</param>
        public void AddJointRange(List<DhLink> dhJoints)
        {
            // The links are added one by one in list order, and the home position is resized once
            // after the loop. A null list throws before anything is added.
            foreach (var joint in dhJoints)
            {
                Joints.Add(joint);
            }
            // For example, 3 existing joints plus 2 added gives a home position resized to 5.
            HomePosition = HomePosition.Clone().Resize(Joints.Count);
        }

        /// <summary>
        ///     Removes a link from the <see cref="Joints" /> list.
        /// </summary>
        /// <param name="dhLink">The link to remove.</param>
        public void RemoveJoint(DhLink dhLink)
        {
            // If the link is not in the list, Remove does nothing and the count stays the same.
            // The home position is still replaced by a resized clone of the same length.
            var index = Joints.IndexOf(dhLink);
            Joints.Remove(dhLink);
            // The removed joint's own home value is dropped, so the later joints keep theirs.
            var homePosition = HomePosition.Clone();
            if (index >= 0 && index < homePosition.Count) homePosition.RemoveAt(index);
            HomePosition = homePosition.Resize(Joints.Count);
        }
    }
}
