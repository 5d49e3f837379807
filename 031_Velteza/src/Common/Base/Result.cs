using System;

namespace Velteza.Common.Base
{
    /// <summary>
    /// Outcome of an operation: success, or failure with an error message.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Creates a result.
        /// </summary>
        protected Result(bool isSuccess, string errorMessage)
        {
            if (!isSuccess && errorMessage == null)
                errorMessage = string.Empty;

            IsSuccess = isSuccess;
            ErrorMessage = isSuccess ? string.Empty : errorMessage;
        }

        /// <summary>
        /// True when the operation succeeded.
        /// </summary>
        public bool IsSuccess { get; }

        /// <summary>
        /// True when the operation failed.
        /// </summary>
        public bool IsFailure => !IsSuccess;

        /// <summary>
        /// Message of a failed operation; empty on success.
        /// </summary>
        public string ErrorMessage { get; }

        /// <summary>
        /// A successful result.
        /// </summary>
        public static Result Ok()
        {
            return new Result(true, null);
        }

        /// <summary>
        /// A successful result carrying a value.
        /// </summary>
        public static Result<T> Ok<T>(T value)
        {
            return new Result<T>(value, true, null);
        }

        /// <summary>
        /// A failed result with the given message.
        /// </summary>
        public static Result Fail(string message)
        {
            return new Result(false, message);
        }

        /// <summary>
        /// A failed result of type <typeparamref name="T"/> with the given message.
        /// </summary>
        public static Result<T> Fail<T>(string message)
        {
            return new Result<T>(default(T), false, message);
        }

        /// <summary>
        /// Runs <paramref name="next"/> when this result succeeded and returns its result; otherwise returns this.
        /// </summary>
        public Result OnSuccess(Func<Result> next)
        {
            if (next == null)
                throw new ArgumentNullException(nameof(next));

            return IsSuccess ? next() : this;
        }

        /// <summary>
        /// Runs <paramref name="action"/> when this result succeeded; returns this.
        /// </summary>
        public Result OnSuccess(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            if (IsSuccess)
                action();

            return this;
        }

        /// <summary>
        /// Runs <paramref name="next"/> when this result failed and returns its result; otherwise returns this.
        /// </summary>
        public Result OnFailure(Func<Result> next)
        {
            if (next == null)
                throw new ArgumentNullException(nameof(next));

            return IsFailure ? next() : this;
        }

        /// <summary>
        /// Runs <paramref name="action"/> when this result failed; returns this.
        /// </summary>
        public Result OnFailure(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            if (IsFailure)
                action();

            return this;
        }

        /// <summary>
        /// Text of the result for logs.
        /// </summary>
        public override string ToString()
        {
            return IsSuccess ? "Ok" : "Fail: " + ErrorMessage;
        }
    }

    /// <summary>
    /// Outcome of an operation that yields a value on success.
    /// </summary>
    public class Result<T> : Result
    {
        private readonly T value;

        /// <summary>
        /// Creates a result with a value.
        /// </summary>
        protected internal Result(T value, bool isSuccess, string errorMessage)
            : base(isSuccess, errorMessage)
        {
            this.value = value;
        }

        /// <summary>
        /// The value of a successful result; default of <typeparamref name="T"/> for a failed one.
        /// </summary>
        public T Value => value;
    }
}
