/*
 * Lazy projection of a sequence. ListWrapper hands out an enumerator over the input that applies
 * the convert function each time Current is read, so no items are copied or cached. Moving,
 * resetting and disposing are passed straight through to the inner enumerator.
 */
using System.Collections;
using System.Collections.Generic;

namespace Prometheus.Binding.ReadOnly
{
    internal class ListWrapper<TReturn, TInput> : IEnumerable<TReturn>
    {
        private readonly System.Func<TInput, TReturn> _convert;
        private readonly IEnumerable<TInput> _inputCollection;

        public ListWrapper(IEnumerable<TInput> inputCollection, System.Func<TInput, TReturn> convert)
        {
            _inputCollection = inputCollection;
            _convert = convert;
        }

        public IEnumerator<TReturn> GetEnumerator()
        {
            // Each call starts a fresh enumeration of the input, so the wrapper can be enumerated
            // again whenever the input can.
            IEnumerator<TInput> innerEnumerator = _inputCollection.GetEnumerator();
            return new ListWrapperEnumerator<TReturn, TInput>(innerEnumerator, _convert);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal class ListWrapperEnumerator<TReturn, TInput> : IEnumerator<TReturn>
    {
        private readonly System.Func<TInput, TReturn> _convert;
        private readonly IEnumerator<TInput> _inputEnumerator;

        public ListWrapperEnumerator(IEnumerator<TInput> inputEnumerator, System.Func<TInput, TReturn> convert)
        {
            _inputEnumerator = inputEnumerator;
            _convert = convert;
        }

        public void Dispose()
        {
            _inputEnumerator.Dispose();
        }

        public bool MoveNext()
        {
            return _inputEnumerator.MoveNext();
        }

        public void Reset()
        {
            _inputEnumerator.Reset();
        }

        public TReturn Current
        {
            // The function runs on every read of Current, so reading Current twice converts the
            // same input item twice.
            get { return _convert(_inputEnumerator.Current); }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }
    }
}
