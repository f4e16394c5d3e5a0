using LannoTix.Core.Views.Renderers;

namespace LannoTix.Core.Android.Handlers
{
    /// <summary>
    /// Vue Android qui porte la forme d'un LocalShapeView ; ShapeRenderer la redessine
    /// (PostInvalidate) quand la couleur, le pourcentage, le fond ou la visibilité changent.
    /// </summary>
    public class Shape : global::Android.Views.View
    {
        public Shape(float density, global::Android.Content.Context context) : base(context)
        {
            Density = density;
        }

        /// <summary>
        ///     Densité de l'écran, pour passer des unités MAUI aux pixels
        /// </summary>
        public float Density { get; }

        public LocalShapeView ShapeView { get; set; }
    }
}
