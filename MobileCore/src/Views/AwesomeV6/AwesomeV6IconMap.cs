using System.Collections.Generic;

namespace Mobile.Core.Views.AwesomeV6
{
    /// <summary>
    /// Glyphes des icônes (AwesomeV6.Icons) : Icons[icône] donne le caractère à afficher dans la
    /// police du style choisi. Expose aussi par leur nom les icônes des créneaux.
    /// </summary>
    public class AwesomeV6IconMap
    {
        /// <summary>
        /// Numéros d'icônes écrits en dur par des appelants (casts, XAML), rapportés à l'icône que
        /// leur contexte désigne. 530 et 951 (icônes de créneau n° 28 et 29) n'ont pas de contexte :
        /// deux icônes de soin y sont placées.
        /// </summary>
        private static readonly Dictionary<int, AwesomeCharV6> NumberedIcons = new()
        {
            { 34, AwesomeCharV6.Paperclip },
            { 52, AwesomeCharV6.FilePrescription },
            { 61, AwesomeCharV6.CalendarWeek },
            { 530, AwesomeCharV6.UserInjured },
            { 536, AwesomeCharV6.CalendarPlus },
            { 573, AwesomeCharV6.ShareNodes },
            { 643, AwesomeCharV6.Clock },
            { 876, AwesomeCharV6.UserPlus },
            { 933, AwesomeCharV6.Ban },
            { 951, AwesomeCharV6.HandHoldingMedical },
            { 1388, AwesomeCharV6.CircleCheck },
            { 1548, AwesomeCharV6.ArrowDownWideShort },
            { 1661, AwesomeCharV6.CalendarCheck },
            { 2464, AwesomeCharV6.UserDoctor },
            { 2855, AwesomeCharV6.Download },
            { 2896, AwesomeCharV6.House },
            { 2928, AwesomeCharV6.ArrowUpWideShort },
            { 3487, AwesomeCharV6.Xmark },
            { 3601, AwesomeCharV6.ChevronLeft },
            { 3617, AwesomeCharV6.ChevronRight },
            { 4026, AwesomeCharV6.PaperPlane },
        };

        /// <summary>
        /// Le glyphe d'une icône : son point de code Font Awesome 6.
        /// </summary>
        public char this[AwesomeCharV6 icon] =>
            (char)(NumberedIcons.TryGetValue((int)icon, out var named) ? named : icon);

        public AwesomeCharV6 TruckMedical => AwesomeCharV6.TruckMedical;
        public AwesomeCharV6 Book => AwesomeCharV6.Book;
        public AwesomeCharV6 Brush => AwesomeCharV6.Brush;
        public AwesomeCharV6 Baby => AwesomeCharV6.Baby;
        public AwesomeCharV6 Wheelchair => AwesomeCharV6.Wheelchair;
        public AwesomeCharV6 UserDoctor => AwesomeCharV6.UserDoctor;
        public AwesomeCharV6 AmbulanceSolid => AwesomeCharV6.AmbulanceSolid;
        public AwesomeCharV6 Pills => AwesomeCharV6.Pills;
        public AwesomeCharV6 PumpMedical => AwesomeCharV6.PumpMedical;
        public AwesomeCharV6 Stethoscope => AwesomeCharV6.Stethoscope;
        public AwesomeCharV6 Hospital => AwesomeCharV6.Hospital;
        public AwesomeCharV6 Microscope => AwesomeCharV6.Microscope;
        public AwesomeCharV6 MugSaucer => AwesomeCharV6.MugSaucer;
        public AwesomeCharV6 TruckMonster => AwesomeCharV6.TruckMonster;
        public AwesomeCharV6 Mobile => AwesomeCharV6.Mobile;
        public AwesomeCharV6 Bus => AwesomeCharV6.Bus;
        public AwesomeCharV6 ManWalking => AwesomeCharV6.ManWalking;
        public AwesomeCharV6 Syringe => AwesomeCharV6.Syringe;
        public AwesomeCharV6 BellConciergeSolid => AwesomeCharV6.BellConciergeSolid;
        public AwesomeCharV6 Utensils => AwesomeCharV6.Utensils;
        public AwesomeCharV6 Bone => AwesomeCharV6.Bone;
        public AwesomeCharV6 Bandage => AwesomeCharV6.Bandage;
        public AwesomeCharV6 Tablets => AwesomeCharV6.Tablets;
        public AwesomeCharV6 Dumbbell => AwesomeCharV6.Dumbbell;
        public AwesomeCharV6 House => AwesomeCharV6.House;
        public AwesomeCharV6 HeartCrack => AwesomeCharV6.HeartCrack;
        public AwesomeCharV6 UserHelmetSafety => AwesomeCharV6.UserHelmetSafety;
    }
}
