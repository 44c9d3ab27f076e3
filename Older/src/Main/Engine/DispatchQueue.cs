using System.Collections.Concurrent;

namespace FensaLia.Main.Engine
{
    /// <summary>
    /// Blocks dispatched from any thread wait here until the game loop runs the main queue, so
    /// they change the scene graph between updates and never during one.
    /// </summary>
    public static class DispatchQueue
    {
        private static readonly ConcurrentQueue<QueueBlock> mainQueue = new ConcurrentQueue<QueueBlock>();

        public static void dispatch(QueueBlock block)
        {
            mainQueue.Enqueue(block);
        }

        /// <summary>
        /// Runs the blocks in the order they were dispatched; a block dispatched while they run
        /// waits for the next call.
        /// </summary>
        public static void runMainQueue()
        {
            int count = mainQueue.Count;
            QueueBlock block;
            for (int i = 0; i < count && mainQueue.TryDequeue(out block); i++)
                block();
        }
    }
}
