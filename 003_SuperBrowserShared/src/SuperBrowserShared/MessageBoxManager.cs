using System;
using System.Xml;

namespace SuperBrowserShared
{
    /// <summary>
    /// Settings of the program's message boxes: owner window, caption, icon, button texts from the
    /// language file and style. At most one manager is active at a time; a new one becomes active
    /// when it is created.
    /// </summary>
    public class MessageBoxManager
    {
        private static readonly object activeLock = new object();
        private static MessageBoxManager active;

        private readonly IntPtr owner;
        private readonly string caption;
        private readonly bool isModal;
        private readonly string iconPath;
        private readonly XmlNode textNode;
        private readonly MessageBoxStyle style;

        private MessageBoxManager(IntPtr owner, string caption, bool isModal, string iconPath, XmlNode textNode, MessageBoxStyle style)
        {
            this.owner = owner;
            this.caption = caption;
            this.isModal = isModal;
            this.iconPath = iconPath;
            this.textNode = textNode;
            this.style = style;
        }

        public static MessageBoxManager CreateMessageBoxManager(IntPtr owner, string caption, bool isModal, string iconPath, XmlNode textNode, MessageBoxStyle style)
        {
            var manager = new MessageBoxManager(owner, caption, isModal, iconPath, textNode, style);
            manager.Active(true);
            return manager;
        }

        /// <summary>
        /// true makes this manager the active one; false deactivates it if it is.
        /// </summary>
        public void Active(bool isActive)
        {
            lock (activeLock)
            {
                if (isActive)
                    active = this;
                else if (active == this)
                    active = null;
            }
        }
    }
}
