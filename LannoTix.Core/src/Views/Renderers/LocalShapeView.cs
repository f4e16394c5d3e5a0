namespace LannoTix.Core.Views.Renderers;

/// <summary>
/// Forme dessinée par la plateforme (ShapeRenderer sous Android) : un rectangle, un cercle ou un
/// cercle indicateur rempli à IndicatorPercentage. Chaque changement est notifié, ce qui redessine.
/// </summary>
public class LocalShapeView : View
{
    private ShapeType _shapeType;

    public ShapeType ShapeType
    {
        get => _shapeType;
        set
        {
            if (_shapeType == value)
                return;
            _shapeType = value;
            OnPropertyChanged();
        }
    }

    private Color _color;

    public Color Color
    {
        get => _color;
        set
        {
            if (_color == value)
                return;
            _color = value;
            OnPropertyChanged();
        }
    }

    private double _indicatorPercentage;

    /// <summary>
    ///     Part du cercle indicateur remplie, de 0 à 100
    /// </summary>
    public double IndicatorPercentage
    {
        get => _indicatorPercentage;
        set
        {
            if (_indicatorPercentage == value)
                return;
            _indicatorPercentage = value;
            OnPropertyChanged();
        }
    }
}
