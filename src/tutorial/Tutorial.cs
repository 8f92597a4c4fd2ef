/*
 * Get reads a step's completed flag from the IStorage registered in Locator, defaulting to false,
 * and setting the flag writes the new value back through the atom.
 */
namespace Assets.game.logic.tutorial
{
    using CodeWriter.Async;
    using CodeWriter.Storage;
    using CodeWriter.Unity;

    /// <summary>
    /// Tutorial steps, each completed flag stored under "tut." plus the step's id.
    /// </summary>
    public sealed class Tutorial
    {
        private readonly IStorage m_storage = Locator.Resolve<IStorage>();

        public Step Get(string id)
        {
            // A new atom is built on each call, so two Steps for one id each hold their own copy
            // of the flag as read at that moment.
            return new Step(AtomStorage.BoolValue(m_storage, "tut." + id, false));
        }

        public sealed class Step
        {
            private readonly Atom<bool> m_completed;

            public Step(Atom<bool> completed)
            {
                m_completed = completed;
            }

            public bool completed
            {
                get { return m_completed.value; }
                set { m_completed.value = value; }
            }
        }
    }
}
