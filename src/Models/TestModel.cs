/*
 * Data holders for a test run, tracking the questions, the current position and the collected
 * Answears, plus a separate version-and-kind parameter pair.
 */
using System;
using System.Collections.Generic;
using SOLNONEX.Firearm.Models.ViewModels;
using SOLNONEX.Firearm.Enums;

namespace SOLNONEX.Firearm.Models
{
    public class TestModel
    {
        public int CurrentIndex { get; set; }

        public List<QuestionsViewModel> Questions { get; set; }

        public int Range { get; set; }

        public List<string> Answears { get; set; }

        public TestVersionType Version { get; set; }

        /// <summary>
        /// Only Answears is created here; Questions stays null until it is assigned.
        /// </summary>
        public TestModel()
        {
            Answears = new List<string>();
        }
    }

    public class TestParamsModel
    {
        public TestVersionType Version { get; set; }
        public TestKindType Kind { get; set; }
    }
}
