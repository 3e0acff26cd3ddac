/*
 * Runs a delegate on the main window's dispatcher thread, either directly or by marshalling the
 * call there. Each MakeThreadSafe overload checks whether the caller is already on that thread. If
 * not, it synchronously invokes a cached delegate pointing back at itself, so the second pass runs
 * on the right thread and calls the supplied delegate. The main window is captured once, in the
 * constructor.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Saitek.Helpers
{
    /// <summary>
    /// Helper functions for the application threading calls.
    /// </summary>
    public class Threading
    {
        /// <summary>
        ///  Reference to the main dispatcher object.
        /// </summary>
        Window DispatcherObject;

        /// <summary>
        /// Callback used to marshal calls with arguments to the main thread.
        /// </summary>
        MakeThreadSafeDelegate MakeThreadSafeCallback;

        /// <summary>
        /// Callback used to marshal calls without arguments to the main thread.
        /// </summary>
        MakeThreadSafeDelegateNoArgs MakeThreadSafeCallbackNoArgs;

        /// <summary>
        /// Function delegate for thhread calls.
        /// </summary>
        /// <param name="args">arguments for the function call.</param>
        public delegate void ThreadSafeDelegate(object[] args);

        /// <summary>
        /// Function delegate for thhread calls.
        /// </summary>
        public delegate void ThreadSafeDelegateNoArgs();

        /// <summary>
        /// Initializes a new instance of the <see cref="Threading"/> class.
        /// </summary>
        public Threading()
        {
            // Application.Current.MainWindow is read only here, so an instance must be created
            // after the main window is set; a later change of main window is not followed.
            this.DispatcherObject = System.Windows.Application.Current.MainWindow;
        }
        
        /// <summary>
        /// Function delegate for thhread calls.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments to be passed.</param>
        delegate void MakeThreadSafeDelegate(ThreadSafeDelegate sender, object[] args);

        /// <summary>
        /// Function delegate for thhread calls.
        /// </summary>
        /// <param name="sender">Sender.</param>
        delegate void MakeThreadSafeDelegateNoArgs(ThreadSafeDelegateNoArgs sender);

        /// <summary>
        /// Make and thread safe call to the main thread.
        /// </summary>
        /// <param name="sender">Object that is calling the thread safe function.</param>
        /// <param name="args">Function arguements.</param>
        public void MakeThreadSafe(ThreadSafeDelegate sender, object[] args)
        {
            // The self-referencing delegate is created lazily on first use and then reused.
            if (MakeThreadSafeCallback == null)
            {
                MakeThreadSafeCallback = new MakeThreadSafeDelegate(MakeThreadSafe);
            }
            Dispatcher threadSafety = this.DispatcherObject.Dispatcher;

            //Check if we should use the remote thread.
            if (threadSafety.CheckAccess() == false)
            {
                // Invoke blocks the calling thread until the re-entered call has finished on the
                // dispatcher thread, so args are used before this method returns.
                threadSafety.Invoke(this.MakeThreadSafeCallback, sender, args);
            }
            else
            {
                // On the dispatcher thread the delegate receives the argument array exactly as it
                // was given.
                sender(args);
            }
        }

        /// <summary>
        /// Make and thread safe call to the main thread.
        /// </summary>
        /// <param name="sender">Object that is calling the thread safe function.</param>
        public void MakeThreadSafe(ThreadSafeDelegateNoArgs sender)
        {
            // Same lazy caching as the overload with arguments, kept in a separate field because
            // the delegate type differs.
            if (this.MakeThreadSafeCallbackNoArgs == null)
            {
                this.MakeThreadSafeCallbackNoArgs = new MakeThreadSafeDelegateNoArgs(this.MakeThreadSafe);
            }
            Dispatcher threadSafety = this.DispatcherObject.Dispatcher;

            //Check if we should use the remote thread.
            if (threadSafety.CheckAccess() == false)
            {
                // Synchronous like the other overload: the caller waits for sender to finish on
                // the dispatcher thread.
                threadSafety.Invoke(this.MakeThreadSafeCallbackNoArgs, sender);
            }
            else
            {
                sender();
            }
        }
    }
}
