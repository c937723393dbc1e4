/*
 * Describes one level: its number, its name, its grid size in rows and columns, and a Section
 * flag. BibleMemory.Pieces sizes the puzzle from Rows and Cols.
 */
namespace Assets.Scripts.Game
{

    public class Level
    {

        /// <summary>
        /// Leaves Section at its default of false; the five-argument overload sets it.
        /// </summary>
        public Level(int num, string name, int rows, int cols)
        {
            this.Rows = rows;
            this.Cols = cols;
            this.Num = num;
            this.Name = name;
        }

        public Level(int num, string name, int rows, int cols, bool section)
        {
            this.Rows = rows;
            this.Cols = cols;
            this.Num = num;
            this.Name = name;
            this.Section = section;
        }

        public string Name { get; set; }

        public int Num { get; set; }

        public int Rows { get; set; }

        public int Cols { get; set; }

        public bool Section { get; set; }

    }
}
