namespace Prometheus.Binding.Validation.Rules.Simple
{
    ///<summary>
    /// Правило проверки на наличие только одного слова в строке
    ///</summary>
    public class proOneWordRule : proRegexMatchRule
    {
        public proOneWordRule()
        {
            AboutFormatText = "one word";
            // \A and \z anchor the whole string and \w+ needs at least one word character, so
            // "abc" passes while "a b", "a-b" and an empty string fail.
            Pattern = @"\A\w+\z";
        }
    }
}
