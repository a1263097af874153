/*
 * xUnit tests of TypeHelper: conversion through CastOrConvert, reading and checking dotted paths,
 * and writing through SetProperty with its two failure kinds.
 */
using System;
using System.Reflection;
using Prometheus.TypeUtility;
using Xunit;

namespace Prometheus.Binding.Tests
{
    public class TypeHelperTests
    {
        /// <summary>
        /// Friend allows nested paths; the Age setter always throws, so the tests can see how
        /// SetProperty passes setter errors on.
        /// </summary>
        private class Person
        {
            public Person Friend { get; set; }

            public string Name { get; set; }

            public int Age
            {
                get { return 0; }
                set { throw new ArgumentOutOfRangeException("value"); }
            }
        }

        [Fact]
        public void CastOrConvertConvertsOrThrowsSomethingInvalid()
        {
            Assert.Equal(12, "12".CastOrConvert(typeof(int)));
            // Empty text becomes null for a nullable target instead of failing.
            Assert.Null("".CastOrConvert(typeof(int?)));
            Assert.Throws<SomethingInvalidException>(() => "abc".CastOrConvert(typeof(int)));
        }

        [Fact]
        public void GetPropertyFollowsDottedPath()
        {
            var person = new Person { Friend = new Person { Name = "Ann" } };
            Assert.Equal("Ann", person.GetProperty("Friend.Name"));
            Assert.Same(person, person.GetProperty(""));
            // Friend.Friend is null, so the walk stops and returns null instead of throwing.
            Assert.Null(person.GetProperty("Friend.Friend.Name"));
            Assert.True(person.HasProperty("Friend.Name"));
            Assert.False(person.HasProperty("Missing"));
        }

        [Fact]
        public void SetPropertyWrapsSetterErrorsAndRejectsMissingProperties()
        {
            var person = new Person { Friend = new Person() };
            person.SetProperty("Friend.Name", "Bob");
            Assert.Equal("Bob", person.Friend.Name);

            // Reflection wraps the setter's exception in TargetInvocationException, and
            // SetProperty does not unwrap it.
            var error = Assert.Throws<TargetInvocationException>(() => person.SetProperty("Age", 3));
            Assert.IsType<ArgumentOutOfRangeException>(error.InnerException);
            Assert.Throws<InvalidOperationException>(() => person.SetProperty("Missing", 1));
        }
    }
}
