/*
 * Tracks which objects hold a process: IsGreen is true while nothing is held and turns false once
 * any object acquires. Every acquire, every release and every IsEnabled assignment calls the
 * subclass's OnTrafficLightStateChanged.
 */
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Logging
{
    public abstract class TrafficLight : ITrafficLight
    {
        private readonly List<object> _runningProcesses = new List<object>();

        public bool IsGreen { get; private set; } = true;

        private bool _isEnabled = true;

        protected abstract void OnTrafficLightStateChanged();

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnTrafficLightStateChanged();
            }
        }

        public void AquireProcess(object obj)
        {
            lock (_runningProcesses)
            {
                // A List, so an object added twice needs two releases before IsGreen turns true
                // again.
                _runningProcesses.Add(obj);
                IsGreen = false;

                OnTrafficLightStateChanged();
            }
        }

        public void ReleaseProcess(object obj)
        {
            lock (_runningProcesses)
            {
                _runningProcesses.Remove(obj);
                IsGreen = _runningProcesses.Count == 0;

                OnTrafficLightStateChanged();
            }
        }
    }
}
