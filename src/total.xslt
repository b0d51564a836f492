<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns the raw document that TotalLoadAndParse builds into the "Crudes" document that
  ParseToAssayManager reads: the labels the parser leaves become the host's property names and
  units, the cut ids lose the prefix the parser gives them, and the light-end labels become the
  host's component labels. A label with no host property keeps its own name.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes"/>

  <xsl:variable name="upper" select="'ABCDEFGHIJKLMNOPQRSTUVWXYZ'"/>
  <xsl:variable name="lower" select="'abcdefghijklmnopqrstuvwxyz'"/>

  <xsl:template match="/Crudes">
    <Crudes>
      <xsl:for-each select="Crude">
        <Crude>
          <xsl:copy-of select="@*"/>
          <BulkProperty>
            <xsl:apply-templates select="BulkProperty/*"/>
          </BulkProperty>
          <Cut>
            <!-- The parser names the cut attributes with a prefix; ParseToAssayManager wants P0, P1, ... -->
            <xsl:for-each select="Cut/@*">
              <xsl:attribute name="{local-name()}">
                <xsl:value-of select="."/>
              </xsl:attribute>
            </xsl:for-each>
            <xsl:apply-templates select="Cut/*"/>
          </Cut>
          <xsl:apply-templates select="BulkLightEndInfo"/>
          <xsl:copy-of select="DistillationInput"/>
        </Crude>
      </xsl:for-each>
    </Crudes>
  </xsl:template>

  <!-- One property, whole crude (Value attribute) or per cut (P children). -->
  <xsl:template match="*">
    <xsl:variable name="name">
      <xsl:call-template name="PropertyName"/>
    </xsl:variable>
    <xsl:element name="{$name}">
      <xsl:if test="@Value">
        <xsl:attribute name="Value">
          <xsl:value-of select="@Value"/>
        </xsl:attribute>
      </xsl:if>
      <xsl:attribute name="Unit">
        <xsl:call-template name="PropertyUnit">
          <xsl:with-param name="name" select="$name"/>
        </xsl:call-template>
      </xsl:attribute>
      <xsl:attribute name="ParameterUnit">
        <xsl:value-of select="@ParameterUnit"/>
      </xsl:attribute>
      <xsl:attribute name="ParameterValue">
        <xsl:value-of select="@ParameterValue"/>
      </xsl:attribute>
      <xsl:copy-of select="*"/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="BulkLightEndInfo">
    <BulkLightEndInfo CompBasis="{@CompBasis}" InputLightEnds="True" LightEndPercentage="">
      <xsl:for-each select="Component">
        <xsl:variable name="label" select="translate(@Label, concat($upper, ' -'), $lower)"/>
        <Component Value="{@Value}">
          <xsl:attribute name="Label">
            <xsl:choose>
              <xsl:when test="$label = 'isobutane' or $label = 'ibutane'">ISOBUTANE</xsl:when>
              <xsl:when test="$label = 'nbutane'">N-BUTANE</xsl:when>
              <xsl:when test="$label = 'isopentane' or $label = 'ipentane'">ISOPENTANE</xsl:when>
              <xsl:when test="$label = 'npentane'">N-PENTANE</xsl:when>
              <xsl:when test="$label = 'neopentane'">2,2-DIMETHYL-PROPANE</xsl:when>
              <xsl:when test="$label = 'nhexane'">N-HEXANE</xsl:when>
              <xsl:when test="$label = 'h2s' or $label = 'hydrogensulphide' or $label = 'hydrogensulfide'">HYDROGEN-SULFIDE</xsl:when>
              <xsl:when test="$label = 'co2' or $label = 'carbondioxide'">CARBON-DIOXIDE</xsl:when>
              <xsl:otherwise>
                <xsl:value-of select="@Label"/>
              </xsl:otherwise>
            </xsl:choose>
          </xsl:attribute>
        </Component>
      </xsl:for-each>
    </BulkLightEndInfo>
  </xsl:template>

  <!-- Host property name for the label the parser leaves; the label itself when the host has none. -->
  <xsl:template name="PropertyName">
    <xsl:variable name="n" select="translate(local-name(), $upper, $lower)"/>
    <xsl:variable name="vol" select="contains(@Unit, 'vol')"/>
    <xsl:choose>
      <xsl:when test="$n = 'stdliquiddensity'">StdLiquidDensity</xsl:when>
      <xsl:when test="$n = 'api' or $n = 'apigravity' or $n = 'gravityapi'">API_Gravity</xsl:when>
      <xsl:when test="$n = 'cutyield' and $vol">CutYieldByVol</xsl:when>
      <xsl:when test="$n = 'cutyield'">CutYieldByWt</xsl:when>
      <xsl:when test="$n = 'sulphur' or $n = 'sulfur' or $n = 'totalsulphur' or $n = 'totalsulfur'">SulfurByWt</xsl:when>
      <xsl:when test="$n = 'mercaptansulphur' or $n = 'mercaptansulfur' or $n = 'mercaptan' or $n = 'mercaptans'">MercaptanSulfurByWt</xsl:when>
      <xsl:when test="$n = 'h2s' or $n = 'hydrogensulphide' or $n = 'hydrogensulfide'">HydrogenSulfide</xsl:when>
      <xsl:when test="$n = 'nitrogen' or $n = 'totalnitrogen'">NitrogenByWt</xsl:when>
      <xsl:when test="$n = 'basicnitrogen'">BasicNitrogenByWt</xsl:when>
      <xsl:when test="$n = 'hydrogen'">HydrogenByWt</xsl:when>
      <xsl:when test="$n = 'nickel'">NickelByWt</xsl:when>
      <xsl:when test="$n = 'vanadium'">VanadiumByWt</xsl:when>
      <xsl:when test="$n = 'iron'">IronByWt</xsl:when>
      <xsl:when test="$n = 'copper'">CopperByWt</xsl:when>
      <xsl:when test="$n = 'sodium'">SodiumByWt</xsl:when>
      <xsl:when test="$n = 'salt' or $n = 'saltcontent'">SaltByWt</xsl:when>
      <xsl:when test="$n = 'water' or $n = 'watercontent'">WaterByWt</xsl:when>
      <xsl:when test="$n = 'sediment' or $n = 'sediments'">MudByWt</xsl:when>
      <xsl:when test="$n = 'wax' or $n = 'waxcontent'">WaxContent</xsl:when>
      <xsl:when test="$n = 'asphaltenes' or $n = 'c7asphaltenes' or $n = 'asphaltenesc7'">AsphalteneByWt</xsl:when>
      <xsl:when test="$n = 'c5asphaltenes' or $n = 'asphaltenesc5'">PentaneInsolublesByWt</xsl:when>
      <xsl:when test="$n = 'conradsoncarbon' or $n = 'conradsoncarbonresidue'">ConradsonCarbonByWt</xsl:when>
      <xsl:when test="$n = 'microcarbonresidue' or $n = 'carbonresidue'">MicroCarbonResidueByWt</xsl:when>
      <xsl:when test="($n = 'arom' or $n = 'aromatics') and $vol">AromByVol</xsl:when>
      <xsl:when test="$n = 'arom' or $n = 'aromatics'">AromByWt</xsl:when>
      <xsl:when test="$n = 'naphthenes' and $vol">NaphthenesByVol</xsl:when>
      <xsl:when test="$n = 'naphthenes'">NaphthenesByWt</xsl:when>
      <xsl:when test="$n = 'naphthalenes' and $vol">NaphthalenesByVol</xsl:when>
      <xsl:when test="$n = 'paraffins' and $vol">ParaffinsByVol</xsl:when>
      <xsl:when test="$n = 'paraffins'">ParaffinsByWt</xsl:when>
      <xsl:when test="starts-with($n, 'pourpoint')">PourPoint</xsl:when>
      <xsl:when test="starts-with($n, 'cloudpoint')">CloudPoint</xsl:when>
      <xsl:when test="starts-with($n, 'freezepoint') or starts-with($n, 'freezingpoint')">FreezePoint</xsl:when>
      <xsl:when test="starts-with($n, 'flashpoint')">FlashPoint</xsl:when>
      <xsl:when test="$n = 'anilinepoint'">AnilinePoint</xsl:when>
      <xsl:when test="$n = 'smokept' or $n = 'smokepoint'">SmokePt</xsl:when>
      <xsl:when test="$n = 'viscosity'">KinematicViscosity</xsl:when>
      <xsl:when test="$n = 'rvp' or $n = 'reidvapourpressure' or $n = 'reidvaporpressure'">RVP</xsl:when>
      <xsl:when test="$n = 'totalacidnumber' or $n = 'acidity' or $n = 'acidnumber'">TotalAcidNumber</xsl:when>
      <xsl:when test="$n = 'molecularweight'">MolecularWeight</xsl:when>
      <xsl:when test="$n = 'ronclear'">RONClear</xsl:when>
      <xsl:when test="$n = 'monclear'">MONClear</xsl:when>
      <xsl:when test="$n = 'cetaneindex'">CetaneIndex</xsl:when>
      <xsl:when test="$n = 'cetanenumber'">CetaneNumber</xsl:when>
      <xsl:when test="$n = 'pene'">Penetration</xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="local-name()"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Host unit word for the property; the parser's unit where the host knows it. -->
  <xsl:template name="PropertyUnit">
    <xsl:param name="name"/>
    <xsl:variable name="u" select="@Unit"/>
    <xsl:choose>
      <xsl:when test="contains($u, 'ppm')">ppm</xsl:when>
      <xsl:when test="contains($name, 'ByWt') and contains($u, '%')">wt %</xsl:when>
      <xsl:when test="contains($name, 'ByVol') and contains($u, '%')">vol %</xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$u"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
