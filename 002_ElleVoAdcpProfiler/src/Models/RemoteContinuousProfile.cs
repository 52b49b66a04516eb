/*
 * A continuous profile built from network XML. Its description and settings can be refreshed from
 * another copy, and its status arrives from outside through UpdateStatus.
 */
using System;
using System.Diagnostics;
using System.Xml.Linq;
using ElleVo.AdcpProfiler.ViewModels;
using ElleVo.Framework.Services;

namespace ElleVo.AdcpProfiler.Models
{
    internal class RemoteContinuousProfile : ContinuousProfile
    {
        public static RemoteContinuousProfile CreateFromNetwork(XElement element)
        {
            var p = new RemoteContinuousProfile((Guid) element.Element("Id"));
            p.FromXElement(element);
            // Assigned after FromXElement, so the Name element wins over any name FromXElement
            // sets.
            p.Name = (string) element.Element("Name");
            return p;
        }

        public RemoteContinuousProfile(Guid id) : base(id)
        {
        }

        /// <summary>
        /// Id and Name stay as they are; only the description and settings are copied.
        /// </summary>
        public void UpdateFrom(RemoteContinuousProfile other)
        {
            Description = other.Description;
            Settings.UpdateFrom(other.Settings);
        }

        public void UpdateStatus(Status.ProfileStatus status)
        {
            try
            {
                NotifyStatusUpdated(status);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        public override Status.ProfileStatus GetStatus()
        {
            return null;
        }
    }
}
