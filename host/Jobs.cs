// The jobs named on the host's command line after the frame count (`dotnet run --project host -- 9000 chest team`),
// played in order once the main page shows; what the player types comes as name=value (`alias=Ace`, `alias=`).
// A map place (p1…p9, v3…) is flown from the map, as the default run flies p1.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        // A job's taps: called each frame with the main page (null while another page hides it) from JobStep 0, which
        // starts each job; advances JobStep as its taps are done and returns true once the player is back on the main page.
        delegate bool Job(Component main);
        static int JobStep;
        // What a job that cannot go on said (it gave up at a step): the run ends at once.
        static string JobGaveUp;

        // The names after the frame count (null on the default run) and what the player types.
        public static string[] Names;
        public static readonly Dictionary<string, string> Typed = new Dictionary<string, string>(StringComparer.Ordinal);
        static string TypedOr(string name, string fallback) => Typed.TryGetValue(name, out var value) ? value : fallback;

        static void ReadNames(string[] args)
        {
            Missions = new[] { "p1" };
            StayedOnBattlefield = false;
            Typed.Clear();
            Names = null;
            if (args.Length == 0) return;
            var names = new List<string>();
            foreach (var arg in args)
            {
                var i = arg.IndexOf('=');
                if (i > 0) Typed[arg.Substring(0, i)] = arg.Substring(i + 1);
                else names.Add(arg);
            }
            Names = names.ToArray();
        }

        // Each area's jobs, by name (host/<Area>.cs).
        static Job FindJob(string name) => ActivityJobs(name) ?? SocialJobs(name) ?? PvpJobs(name) ?? WorldJobs(name) ?? AccountJobs(name) ?? HangarJobs(name);

        // A line of the log, with the frame it is printed at.
        static void Say(string line) => Console.WriteLine($"host: {line} (frame {EngineLoop.FrameCount})");

        static bool IsPlace(string name) => name.Length > 1 && (name[0] == 'p' || name[0] == 'v') && int.TryParse(name.Substring(1), out _);

        // The named jobs in order; a run of places is flown from one visit to the map. True once all are done.
        static int _nextName;
        static Job _job;
        static bool PlayNamedJobs(Component main)
        {
            if (_job != null)
            {
                if (!_job(main)) return false;
                _job = null;
                return false;
            }
            if (main == null) return false;
            if (_nextName == Names.Length) return true;
            var name = Names[_nextName];
            if (IsPlace(name))
            {
                var places = new List<string>();
                while (_nextName < Names.Length && IsPlace(Names[_nextName])) places.Add(Names[_nextName++]);
                Missions = places.ToArray();
                _mission = 0;
                _battleSeenFrame = -1;
                Console.WriteLine($"host: the player taps the fight button on MainPage (frame {EngineLoop.FrameCount})");
                Tap(main, "ShowGameModePage");
                _mainPageStep = 30;
                return false;
            }
            _nextName++;
            _job = FindJob(name);
            JobStep = 0;
            _hangarStep = -1;
            Console.WriteLine(_job == null ? $"host: no job is named {name}" : $"host: job {name} (frame {EngineLoop.FrameCount})");
            return false;
        }
    }
}
