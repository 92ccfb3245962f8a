using System.Threading.Tasks;

namespace ext
{
    public static class LTDescrExtensions
    {
        /// <summary>
        /// A task that completes when the tween does, so it can be awaited.
        /// </summary>
        public static Task MakeOnCompleteTask(this LTDescr tween)
        {
            var completion = new TaskCompletionSource<bool>();
            tween.setOnComplete(() => completion.SetResult(true));
            return completion.Task;
        }
    }
}
