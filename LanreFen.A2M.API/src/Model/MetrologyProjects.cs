/*
 * Top-level list of projects that registers each one in Bf2Metrology and becomes its Parent.
 * AddProject and RemoveProject publish creation, deletion and "Parts" list events straight away
 * without checking IsInitialize. The Internal methods and FireProjectAdded only raise local
 * events.
 */
using System;
using System.Collections.Generic;
using LanreFen.A2M.API.Messages;
using LanreFen.FennoVan.Core.Data;
using FennoVan.Communication.Channel.Interfaces;
using FennoVan.Communication.Messaging.Data;

namespace LanreFen.A2M.API.Model
{
    public class MetrologyProjects : MetrologyItem, IEnumerable<MetrologyProject>
    {
        private readonly List<MetrologyProject> _projects = new List<MetrologyProject>();

        internal MetrologyProjects()
        {
        }

        private void AddProjectBasic(MetrologyProject project)
        {
            project.Parent = this;

            _projects.Add(project);

            Bf2Metrology[project.Id] = project;
        }

        internal void AddProjectInternal(MetrologyProject project)
        {
            AddProjectBasic(project);

            OnProjectAdded?.Invoke(this, project);
        }

        /// <summary>
        /// Order matters here. The project is registered and parented before Convert, which maps
        /// Parent.Id. The created event is published here because the project's IsInitialize
        /// override does not publish one. Setting the flag to true then cascades to Features and
        /// Cads, and the features publish their own created events. The list event comes last, with
        /// a null parent key.
        /// </summary>
        public void AddProject(MetrologyProject project)
        {
            AddProjectBasic(project);

            _publisher.Publish(new MetrologyCreatedEvent(project.Convert()));

            project.IsInitialize = true;

            _publisher.Publish(new ListItemAddedEvent(null, "Parts", project.Id, true));
        }

        /// <summary>
        /// Removes the project from the list and raises OnProjectDeleted, without checking or
        /// updating Bf2Metrology.
        /// </summary>
        internal void RemoveProjectInternal(MetrologyProject project)
        {
            _projects.Remove(project);

            OnProjectDeleted?.Invoke(this, project.Id);
        }

        /// <summary>
        /// Unregistered projects are ignored; the ListItemRemovedEvent uses BfKey.Empty as its
        /// parent key.
        /// </summary>
        public void RemoveProject(MetrologyProject project)
        {
            if (!Bf2Metrology.ContainsKey(project.Id))
                return;

            _projects.Remove(project);

            Bf2Metrology.Remove(project.Id);

            _publisher.Publish(new ListItemRemovedEvent(BfKey.Empty, "Parts", project.Id, -1, true));
            _publisher.Publish(new ItemDeletedEvent(project.Convert()));
        }

        public event EventHandler<MetrologyProject> OnProjectAdded;
        public event EventHandler<BfKey> OnProjectDeleted;

        public IEnumerator<MetrologyProject> GetEnumerator()
        {
            return _projects.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Raises OnProjectAdded without adding the project to the list.
        /// </summary>
        internal void FireProjectAdded(MetrologyProject project) => OnProjectAdded?.Invoke(this, project);

        /// <summary>
        /// Empties the list only; Bf2Metrology is left as it is and nothing is published.
        /// </summary>
        public void Clear()
        {
            _projects.Clear();
        }
    }
}
