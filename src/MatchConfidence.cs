/*
 * Grades how far a suggested block replacement can be trusted, returning a label, explanation,
 * colour and priority for display. Assess checks cases in a fixed order, and the first match wins.
 * The order is: invisible markers, missing matches, display substitutes, user choices that lose
 * light or change type, other user choices, automatic matches of another type, flagged
 * approximations, then close matches. Candidate runs alternatives through the same rules.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.Web.Script.Serialization;
using System.Windows.Forms;

class MatchConfidence {
  public string Label,Detail;
  public Color Color;
  public int Priority; // higher needs more caution

  public static MatchConfidence Assess(string source,HytaleMatch match){
    // Priority stays 0 here and for plain user choices, below every other case.
    if(FlyView.Opacity(source)==0)return new MatchConfidence{Label="Skip marker",Detail="Invisible source marker; no placement required.",Color=StudioTheme.Muted};
    if(match==null||match.Block==null)return new MatchConfidence{Label="Needs your choice",Detail=match==null?"Connect Hytale textures to check this block.":(match.Reason??"No suitable equivalent found."),Color=Color.FromArgb(241,147,126),Priority=3};
    if(match.Block.StandInSource!=null)return new MatchConfidence{Label="Display stand-in",Detail=match.Reason,Color=Color.FromArgb(143,188,214),Priority=1};
    if(match.UserChosen&&HytaleAssets.SourceLit(source)&&!match.Block.EmitsLight)return new MatchConfidence{Label="Your choice · no light",Detail="This source emits light, but the selected Hytale replacement has no light emission in its game definition.",Color=Color.FromArgb(241,147,126),Priority=3};
    if(match.UserChosen&&!HytaleAssets.Compatible(source,match.Block))return new MatchConfidence{Label="Your choice · type differs",Detail="Saved replacement is a "+HytaleAssets.TargetCategory(match.Block)+"; the source is a "+HytaleAssets.SourceCategory(source)+". Compare a replacement of the same type.",Color=Color.FromArgb(241,147,126),Priority=3};
    if(match.UserChosen)return new MatchConfidence{Label="Your choice",Detail="Saved for this build. A personal choice is not a verified equivalent.",Color=StudioTheme.Muted};
    string cat=HytaleAssets.SourceCategory(source), targetCat=HytaleAssets.TargetCategory(match.Block);
    // Only sources without the game's own prefix can fail here. A prefixed source with a type
    // mismatch goes on to the review checks.
    bool materialFallback=!source.StartsWith("hytale:")&&!HytaleAssets.Compatible(source,match.Block);
    // An empty target category is shown as a generic material label instead of a blank.
    if(materialFallback)return new MatchConfidence{Label="Needs your choice",Detail="Different object type: "+cat+" → "+(targetCat==""?"solid material / other object":targetCat)+". "+match.Reason,Color=Color.FromArgb(241,147,126),Priority=3};
    if(match.NeedsReview)return new MatchConfidence{Label="Approximation",Detail=match.Reason??"Suggested substitute; compare appearance and function before building.",Color=Color.FromArgb(241,194,116),Priority=2};
    return new MatchConfidence{Label="Close match",Detail=(match.Reason??"Reviewed material and object match.")+" Appearance and game behavior can still differ.",Color=StudioTheme.Accent,Priority=1};
  }

  public static MatchConfidence Candidate(string source,HytaleBlock block,HytaleMatch automatic){
    if(block==null)return Assess(source,null);
    // Blocks are compared by reference. The automatic pick keeps its own reason and review flag,
    // while any other block is wrapped with NeedsReview set and a generic reason before grading.
    if(automatic!=null&&automatic.Block==block)return Assess(source,automatic);
    return Assess(source,new HytaleMatch{Block=block,NeedsReview=true,Reason="Alternative candidate. Compare texture, shape, color, and function in the previews."});
  }
}
