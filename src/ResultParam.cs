using SynoRel;

/// <summary>
/// Handed from Game to Result when a run ends.
/// </summary>
public class ResultParam : StateParam
{
    public int score;

    public ResultParam(int score)
    {
        this.score = score;
    }
}
