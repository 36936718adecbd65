/// <summary>
/// Item linked to neighbours through prev and next, advanced by StepAnim with a time value.
/// </summary>
public interface ISpriteAnimatable
{
    bool StepAnim(float time);

    ISpriteAnimatable prev { get; set; }

    ISpriteAnimatable next { get; set; }
}
