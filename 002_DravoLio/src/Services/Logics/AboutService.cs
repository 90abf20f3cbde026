using System;
using DravoLio.Utilities.Helpers;

namespace DravoLio.Services.Logics
{
    public class AboutService : IAboutService
    {
        /// <summary>
        /// Reads the open source component notice shipped beside the program
        /// (Views\Resources\OpenSourceComponent.txt); an empty string when the file is missing.
        /// </summary>
        public string GetOpenSourceComponentText()
        {
            return FileHelper.ReadTextFile(AppDomain.CurrentDomain.BaseDirectory + @"Views\Resources\OpenSourceComponent.txt");
        }
    }
}
