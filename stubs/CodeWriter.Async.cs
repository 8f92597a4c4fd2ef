// Small working replacement for the maker's CodeWriter.Async library, written from its callers
// here: observable values (atoms), completed futures and timers.
namespace CodeWriter.Async
{
    using System;
    using System.Threading.Tasks;

    public interface IAtom<T>
    {
        T value { get; }
    }

    /// <summary>
    /// A value that calls back each time it is set, so a stored atom writes itself back.
    /// </summary>
    public class Atom<T> : IAtom<T>
    {
        private readonly Action<T> m_onSet;
        private T m_value;

        public Atom(T value, Action<T> onSet)
        {
            m_value = value;
            m_onSet = onSet;
        }

        public T value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                m_onSet(value);
            }
        }
    }

    public enum AtomRefreshStrategy
    {
        Manual,
    }

    public static class Atom
    {
        /// <summary>
        /// An atom whose value is the function's current result, computed when read.
        /// </summary>
        public static IAtom<T> Func<T>(Func<T> func, AtomRefreshStrategy refreshStrategy)
        {
            return new FuncAtom<T>(func);
        }

        private sealed class FuncAtom<T> : IAtom<T>
        {
            private readonly Func<T> m_func;

            public FuncAtom(Func<T> func)
            {
                m_func = func;
            }

            public T value
            {
                get { return m_func(); }
            }
        }
    }

    /// <summary>
    /// The outcome of an operation: failed when error is set, else completed.
    /// </summary>
    public class Future
    {
        public Future(Exception error = null)
        {
            this.error = error;
        }

        public Exception error { get; private set; }

        /// <summary>
        /// The delegate's future, or a failed one when the delegate throws.
        /// </summary>
        public static Future Run(Func<Future> func)
        {
            try
            {
                return func();
            }
            catch (Exception e)
            {
                return new Future(e);
            }
        }

        public static Future<T> Sync<T>(Func<T> func)
        {
            try
            {
                return new Future<T>(func(), null);
            }
            catch (Exception e)
            {
                return new Future<T>(default(T), e);
            }
        }
    }

    public class Future<T> : Future
    {
        public Future(T result, Exception error) : base(error)
        {
            this.result = result;
        }

        public T result { get; private set; }
    }

    public static class Timer
    {
        public static void Run(Action action)
        {
            action();
        }

        public static void Delayed(float seconds, Action action)
        {
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(t => action());
        }
    }

    /// <summary>
    /// Ticks every interval; reading it inside a computed atom ties that atom to the clock.
    /// </summary>
    public class TimerAtom
    {
        private readonly DateTime m_start = DateTime.Now;
        private readonly float m_seconds;

        public TimerAtom(float seconds)
        {
            m_seconds = seconds;
        }

        /// <summary>
        /// Whole intervals elapsed since the timer was created.
        /// </summary>
        public int Get()
        {
            return (int)((DateTime.Now - m_start).TotalSeconds / m_seconds);
        }
    }
}
