/*
 * Holds the package and command-set GUIDs twice: as string constants, which attribute arguments
 * can use, and as Guid values parsed from those same strings.
 */
using System;

namespace GardaLix.SwiffChartGenerator.Package
{
    static class GuidList
    {
        public const string guidSwiffChartGeneratorToolboxPackagePkgString = "44d36dce-2fc2-413a-b176-4e8a91522956";
        public const string guidSwiffChartGeneratorToolboxPackageCmdSetString = "035782b2-8efc-44b9-b417-a07430bec53b";

        public static readonly Guid guidSwiffChartGeneratorToolboxPackagePkg = new Guid(guidSwiffChartGeneratorToolboxPackagePkgString);
        public static readonly Guid guidSwiffChartGeneratorToolboxPackageCmdSet = new Guid(guidSwiffChartGeneratorToolboxPackageCmdSetString);
    }
}
