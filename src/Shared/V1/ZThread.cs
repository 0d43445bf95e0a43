/*
 * Wraps one Thread, exposing only its name, its background flag and a start that passes one
 * argument to the delegate.
 */
using System.Threading;

namespace Quaretix.Installer.Shared.V1
{
    /// <summary>
    /// A thread started with one argument.
    /// </summary>
    public class ZThread
    {
        private readonly Thread _thread;

        public ZThread(ParameterizedThreadStart start)
        {
            _thread = new Thread(start);
        }

        public string Name
        {
            get => _thread.Name;
            set => _thread.Name = value;
        }

        public bool IsBackground
        {
            get => _thread.IsBackground;
            set => _thread.IsBackground = value;
        }

        /// <summary>
        /// Thread.Start throws on a second call, so each ZThread starts once.
        /// </summary>
        public void Start(object argument)
        {
            _thread.Start(argument);
        }
    }
}
