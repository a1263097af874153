/*
 * xUnit tests that fix the error texts and pass/fail cases of the simple rules and of the inverted
 * and multi rules that wrap other rules. Each test builds a rule, calls Validate with a null data
 * context, and checks the thrown proValidationException's message or type.
 */
using System;
using System.Collections.Generic;
using Prometheus.Binding.ReadOnly;
using Prometheus.Binding.Validation.Rules;
using Prometheus.Binding.Validation.Rules.Advanced;
using Prometheus.Binding.Validation.Rules.Simple;
using Xunit;

namespace Prometheus.Binding.Tests
{
    public class RuleTests
    {
        [Fact]
        public void NotEmptyStringRuleFailsOnEmptyTextAndNull()
        {
            var rule = new proNotEmptyStringRule();
            rule.Validate("a", null);
            Assert.Equal("String must not be empty", Assert.Throws<proValidationException>(() => rule.Validate("", null)).Message);
            Assert.Throws<proValidationException>(() => rule.Validate(null, null));
        }

        [Fact]
        public void NotNullRuleFailsOnlyOnNull()
        {
            var rule = new proNotNullRule();
            rule.Validate("", null);
            Assert.Equal("You must provide a value", Assert.Throws<proValidationException>(() => rule.Validate(null, null)).Message);
        }

        [Fact]
        public void IsUnsignedDecimalRejectsNegativeZeroAndText()
        {
            var rule = new proIsUnsignedDecimal();
            rule.Validate(5m, null);
            // A null value passes this rule; only non-null values are checked.
            rule.Validate(null, null);
            // Zero fails while CanBeZero is false, with the positive message; text that is not a
            // number fails too.
            Assert.Equal("Value must be positive", Assert.Throws<proValidationException>(() => rule.Validate(0, null)).Message);
            Assert.Throws<proValidationException>(() => rule.Validate(-1, null));
            Assert.Throws<proValidationException>(() => rule.Validate("abc", null));

            // Allowing zero switches the message for negatives to the not-negative text.
            rule.CanBeZero = true;
            rule.Validate(0, null);
            Assert.Equal("Value must not be negative", Assert.Throws<proValidationException>(() => rule.Validate(-1, null)).Message);
        }

        [Fact]
        public void OneWordRuleMatchesTheWholeText()
        {
            var rule = new proOneWordRule();
            rule.Validate("abc", null);
            Assert.Equal("Value must be one word", Assert.Throws<proValidationException>(() => rule.Validate("a b", null)).Message);
            Assert.Throws<proValidationException>(() => rule.Validate(null, null));
        }

        [Fact]
        public void InvertedRulePassesWhenTheInnerRuleFails()
        {
            var rule = new proInvertedValidationRule { ErrorText = "must be empty" };
            // With no InvertedRule set, Validate throws InvalidOperationException rather than a
            // validation result.
            Assert.Throws<InvalidOperationException>(() => rule.Validate("", null));

            rule.InvertedRule = new proNotEmptyStringRule();
            // Empty text fails the inner rule, so the inverted rule passes; "a" passes the inner
            // rule and gets the inverted rule's own ErrorText.
            rule.Validate("", null);
            Assert.Equal("must be empty", Assert.Throws<proValidationException>(() => rule.Validate("a", null)).Message);
        }

        [Fact]
        public void MultiRuleCombinesItsRules()
        {
            var rule = new proMultiValidationRule
            {
                Rules = new List<IValidationRule> { new proNotNullRule(), new proNotEmptyStringRule() },
            };
            // With the default operator one passing rule is enough: "" passes NotNull though it
            // fails NotEmpty.
            rule.Validate("", null);
            var orError = Assert.Throws<proValidationException>(() => rule.Validate(null, null));
            // Null fails both rules, and the message lists each failed rule's text on its own line
            // after " -", in list order.
            Assert.Equal("Не выполнено ни одно из условий:\n -You must provide a value\n -String must not be empty", orError.Message);

            rule.Operator = proBooleanOperatorType.And;
            // Under And, only the failed rules are listed, and the exception takes the multi
            // rule's InvalidResultType.
            rule.InvalidResultType = proValidationResultType.Warning;
            var andError = Assert.Throws<proValidationException>(() => rule.Validate("", null));
            Assert.Equal("Не выполнено одно из условий:\n -String must not be empty", andError.Message);
            Assert.Equal(proValidationResultType.Warning, andError.Type);
            rule.Validate("a", null);

            // A set ErrorText replaces the built message.
            rule.ErrorText = "fixed";
            Assert.Equal("fixed", Assert.Throws<proValidationException>(() => rule.Validate("", null)).Message);
        }
    }
}
