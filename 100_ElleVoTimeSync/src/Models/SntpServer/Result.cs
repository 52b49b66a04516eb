/*
 * Carries either a value or an error message, and a result counts as an error exactly when
 * ErrorMessage is non-null. Of runs a function and turns any exception into a failure. The Then
 * overloads chain steps: once a step has failed, later continuations are skipped and its message
 * is passed along. OnFail and OnSuccess run a side effect and return the same result, so calls can
 * be chained.
 */
namespace ElleVo.TimeSync.Models.SntpServer;

public class Result<T>
{
    public readonly string ErrorMessage;
    public readonly T Value;

    public bool IsError => ErrorMessage != null;

    public Result(T value, string errorMessage = null)
    {
        ErrorMessage = errorMessage;
        Value = value;
    }
}

public static class Result
{
    public static Result<T> Of<T>(Func<T> f, string error = null)
    {
        try
        {
            return Ok(f());
        }
        catch (Exception ex)
        {
            // When the caller supplies error text, it replaces the exception's own message.
            return Fail<T>(error ?? ex.Message);
        }
    }

    public static Result<T> Fail<T>(string errorMessage) => new(default, errorMessage);
    public static Result<T> Ok<T>(T value) => new(value);

    public static Result<TOutput> Then<TInput, TOutput>(this Result<TInput> input, Func<TInput, TOutput> continuation)
    {
        if (input.IsError) return Fail<TOutput>(input.ErrorMessage);
        // The continuation runs inside Of, so an exception it throws becomes a failure instead of
        // propagating.
        return Of(() => continuation(input.Value));
    }

    public static Result<TOutput> Then<TInput, TOutput>(this Result<TInput> input, Func<TInput, Result<TOutput>> continuation)
    {
        if (input.IsError) return Fail<TOutput>(input.ErrorMessage);
        // This overload returns the continuation's own Result unchanged, and an exception it
        // throws is not caught.
        return continuation(input.Value);
    }

    public static Result<TInput> OnFail<TInput>(this Result<TInput> input, Action<string> handleError)
    {
        if (input.IsError) handleError(input.ErrorMessage);
        return input;
    }

    public static Result<TInput> OnSuccess<TInput>(this Result<TInput> input, Action<TInput> action)
    {
        if (!input.IsError) action(input.Value);
        return input;
    }
}
