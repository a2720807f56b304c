/*
 * Sends user messages either to a modal message box or to a static in-memory queue, depending on a
 * process-wide flag set by SetMessageStyle. The public Show methods pass ProcessMessage a caption
 * and a fixed icon. In queue mode it wraps the message in a MessageItem, appends it under the
 * shared lock and hands a copy to any MessageAdded subscriber. The copy is handed out so that
 * listeners cannot change the stored item.
 */
using System;using System.Collections.Generic;using System.IO;using System.Text;using System.Windows.Forms;
namespace i4ClientCore{
/// <summary>
/// Holds one message's text, caption and icon. MessageProvider builds and copies these items
/// property by property.
/// </summary>
public class MessageItem
    {
        private string _message;
        private string _caption;
        private MessageBoxIcon _messageIcon;

        public MessageBoxIcon MessageIcon
        {
            get { return _messageIcon; }
            set { _messageIcon = value; }
        }


        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }


        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

    }
/// <summary>
/// Use to show user messages.
/// </summary>
public class MessageProvider

    {
    private static object _syncObject = new object();
    private static List<MessageItem> _messageItems = new List<MessageItem>();
    /// <summary>
    /// Starts as false, so every message is queued rather than shown until SetMessageStyle(true) is
    /// called.
    /// </summary>
    private static bool _showMessages;
    /// <summary>
    /// Occurs when message is added
    /// </summary>
    public static event MessageAddedDelegate MessageAdded;

    /// <summary>
    /// Message added delegate
    /// </summary>
    public delegate void MessageAddedDelegate(MessageItem item);

    /// <summary>
    /// Sets the style how messages are shown.
    /// </summary>
    /// <param name="showMessages">Shows message in dialog or queues it for listeners.</param>
    public static void SetMessageStyle(bool showMessages)
    {
        lock (_syncObject)
        {
            _showMessages = showMessages;
        }
    }



    private static void AddMessageItem(MessageItem item)
    {
        lock (_syncObject)
        {
            // The list keeps every queued message in the order it arrived, and nothing in this
            // class removes entries.
            _messageItems.Add(item);
            // The delegate is read into a local before the null check, so the check and the call
            // use the same subscriber list. Handlers run on the caller's thread while _syncObject
            // is held.
            MessageAddedDelegate del = MessageAdded;
            if (del != null)
            {
                MessageItem copy = new MessageItem();
                copy.Caption = item.Caption;
                copy.Message = item.Message;
                copy.MessageIcon = item.MessageIcon;
                del(copy);
            }
        }
    }


    /// <summary>
    /// Returns a snapshot of new MessageItem objects taken under the lock, so later changes to the
    /// stored list and to the returned copies do not affect each other.
    /// </summary>
    private static List<MessageItem> GetMessageItems()
    {
        List<MessageItem> retList = new List<MessageItem>();
        lock (_syncObject)
        {
            foreach (MessageItem item in _messageItems)
            {
                MessageItem copy = new MessageItem();
                copy.Caption = item.Caption;
                copy.Message = item.Message;
                copy.MessageIcon = item.MessageIcon;
                retList.Add(copy);
            }
            return retList;
        }
    }



    private static void ProcessMessage(string message, string caption, MessageBoxIcon messageIcon)
    {
        // The default caption is used only for the dialog. A queued item keeps the caption exactly
        // as passed, even if it is null or empty.
        string msgCaption = String.IsNullOrEmpty(caption) ? "i4Client message" : caption;
        if (_showMessages)
        {
            // A non-interactive process such as a service uses ServiceNotification, which lets the
            // box appear on the active desktop.
            if (Environment.UserInteractive)
            {
                MessageBox.Show(message, msgCaption,
                    MessageBoxButtons.OK, messageIcon,
                    MessageBoxDefaultButton.Button1);
            }
            else
            {
                // Show this message in the service control manager, if possible.
                MessageBox.Show(message, msgCaption,
                    MessageBoxButtons.OK, messageIcon,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.ServiceNotification);
            }
        }
        else
        {
            MessageItem item = new MessageItem();
            item.Caption = caption;
            item.Message = message;
            item.MessageIcon = messageIcon;
            AddMessageItem(item);
        }
    }

    /// <summary>
    /// Show error message.
    /// </summary>
    public static void ShowErrorMessage(string message)
    {
        ProcessMessage(message, "i4Client error", MessageBoxIcon.Error);
    }
    /// <summary>
    /// Show error message.
    /// </summary>
    public static void ShowErrorMessage(string message, string caption)
    {
        ProcessMessage(message, caption, MessageBoxIcon.Error);
    }

    /// <summary>
    /// Show info message.
    /// </summary>
    public static void ShowInfoMessage(string message)
    {
        ProcessMessage(message, "i4Client Information", MessageBoxIcon.Information);
    }
    /// <summary>
    /// Show info message.
    /// </summary>
    public static void ShowInfoMessage(string message, string caption)
    {
        ProcessMessage(message, caption, MessageBoxIcon.Information);
    }


    /// <summary>
    /// Constructor.
    /// </summary>
    public MessageProvider()
    {
    }
    }
}
