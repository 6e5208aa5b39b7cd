/*
 * Checks Dictionary after ChangeLanguage with an unknown name: six security questions keyed
 * Security_Question_1 to 6 in order, each with text, the Favorites title, and null for a missing
 * key.
 */
using System.Linq;
using Evteria.LanguageManager;
using Xunit;

namespace Evteria.Tests
{
    public class LanguageManagerTests
    {
        [Fact]
        public void DictionaryHoldsTheSixSecurityQuestionsAndThePageTitle()
        {
            Dictionary.ChangeLanguage("Unknown");

            var questions = Dictionary.SecurityQuestions;

            Assert.Equal(Enumerable.Range(1, 6).Select(i => "Security_Question_" + i), questions.Select(q => q.key));
            Assert.All(questions, q => Assert.False(string.IsNullOrWhiteSpace(q.value)));
            Assert.Equal("Favorites", Dictionary.GetString("Favorites"));
            Assert.Null(Dictionary.GetString("No_such_key"));
        }
    }
}
