/*
 * A toast notification with a caption, an Id that increases across the whole process, and an
 * owning window kept as a weak reference in Options.Tag. Its display part is created once, on
 * first access. The click and close commands forward to the actions in Options. Close removes the
 * entry from NotificationService by Id and then closes the base toast; once IsClosing is set,
 * later calls are ignored. CloneForWindow makes a copy aimed at another window.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using ToastNotifications.Core;
using BrokerDataClasses;

namespace CommonLib.Notifications;

public class Notification : NotificationBase, INotifyPropertyChanged, INotification
{
    private NotificationDisplayPart _displayPart;
    private static int _lastId;

    public Notification(string message, string caption, MessageOptions options) : base(message, options)
    {
        this.Caption = caption;
        // Interlocked.Increment keeps Ids unique across threads: the first notification gets 1,
        // the next gets 2, and so on.
        this.Id = Interlocked.Increment(ref _lastId);
    }

    public override ToastNotifications.Core.NotificationDisplayPart DisplayPart { get { return _displayPart ?? (_displayPart = new NotificationDisplayPart(this)); } }

    /// <summary>
    /// A new RelayCommand is built on every get; if the action is null, the command does nothing.
    /// </summary>
    public System.Windows.Input.ICommand NotificationCommand { get { return new RelayCommand(_ => this.Options.NotificationClickAction?.Invoke(this)); } }

    public System.Windows.Input.ICommand CloseCommand { get { return new RelayCommand(_ => this.Options.CloseClickAction?.Invoke(this)); } }

    public int Id { get; }

    private string _caption;
        
    public string Caption 
    { 
        get => _caption; 
        set
        {
            if (_caption == value)
                return;
            
            _caption = value;
            OnPropertyChanged(); 
        } 
    }
        
    public Window GetOwner()
    {
        // Returns null when Tag is not a WeakReference<Window> or when that window has already
        // been collected.
        if (this.Options?.Tag is System.WeakReference<Window> wr && wr.TryGetTarget(out var w))
            return w;         // живое окно
        return null;           // окно умерло — сессия не привязана
    }
    
    public bool IsClosing { get; private set; }

    public override void Close()
    {
        // A second Close returns here without touching the service or the base toast.
        if (this.IsClosing) return;
        NotificationService.Ref().RemoveNotification(Id);
        IsClosing = true;
        base.Close();
    }

    public virtual Notification CloneForWindow(Window newWindow)
    {
        var opts = new MessageOptions
                   {
                       FreezeOnMouseEnter = this.Options.FreezeOnMouseEnter, 
                       UnfreezeOnMouseLeave = this.Options.UnfreezeOnMouseLeave, 
                       ShowCloseButton = this.Options.ShowCloseButton,
                       NotificationClickAction = this.Options.NotificationClickAction, 
                       CloseClickAction = this.Options.CloseClickAction, 
                       Tag = new System.WeakReference<Window>(newWindow), 
                   };
        // The copy gets a new Id and no display part until it is first asked for.
        return new Notification(Message, Caption, opts);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
