/// <summary>
/// A value (mood, warmth, water, bathroom) that drops by a fixed amount on each Reduce call,
/// kept between 0 and max + extraMax. A locked value ignores Reduce. Every change of current
/// calls onValueChange.
/// </summary>
public class AutoReduceData
{
    public float max;
    /// <summary>Extra headroom above max (from equipment).</summary>
    public float extraMax;
    /// <summary>While true, Reduce leaves the value alone.</summary>
    public bool locker;
    public SystemDelegate.VoidDelegate onValueChange;

    private float _current;
    private float _reduceSpeed;

    public AutoReduceData(float max, float current, float reduceSpeed)
    {
        this.max = max;
        this._current = current;
        this._reduceSpeed = reduceSpeed;
    }

    public float current
    {
        get { return _current; }
        set
        {
            float v = value;
            if (v > max + extraMax)
            {
                v = max + extraMax;
            }
            if (v < 0)
            {
                v = 0;
            }
            if (v == _current)
            {
                return;
            }
            _current = v;
            if (onValueChange != null)
            {
                onValueChange();
            }
        }
    }

    /// <summary>One step: the value drops by the reduce speed and moves by delta (a positive
    /// delta raises it).</summary>
    public void Reduce(float delta)
    {
        if (locker)
        {
            return;
        }
        current = _current - _reduceSpeed + delta;
    }

    public bool IsMax()
    {
        return _current >= max + extraMax;
    }

    public void ToMax()
    {
        current = max + extraMax;
    }

    /// <summary>A copy with the same values and no listeners.</summary>
    public AutoReduceData Copy()
    {
        AutoReduceData copy = new AutoReduceData(max, _current, _reduceSpeed);
        copy.extraMax = extraMax;
        copy.locker = locker;
        return copy;
    }
}
