<?xml version="1.0" encoding="utf-8"?>
<!--
  ExxonMobil: turns the document ExxonLoadAndParse builds into the Crudes document that
  ParseToAssayManager reads. The parser already writes the Cut (P attributes, IBP and FBP) and
  the DistillationInput cuts in their final form; this sheet renames the sheet labels that stand
  for assay properties, sets their units, and moves the whole-crude light-end rows into
  BulkLightEndInfo. Any other label is copied under its own name.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml"/>

  <xsl:variable name="upper" select="'ABCDEFGHIJKLMNOPQRSTUVWXYZ'"/>
  <xsl:variable name="lower" select="'abcdefghijklmnopqrstuvwxyz'"/>
  <!-- Whole-crude light-end rows, by the element names the parser gives them (lower case). -->
  <xsl:variable name="lightEnds" select="'|methane|ethane|propane|isobutane|n-butane|isopentane|n-pentane|'"/>

  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>

  <xsl:template match="InputOptionInfo"/>

  <xsl:template match="BulkLightEndInfo">
    <xsl:variable name="rows" select="../BulkProperty/*[contains($lightEnds, concat('|', translate(name(), $upper, $lower), '|'))]"/>
    <xsl:if test="$rows">
      <BulkLightEndInfo LightEndPercentage="" InputLightEnds="True">
        <xsl:attribute name="CompBasis">
          <xsl:call-template name="unit">
            <xsl:with-param name="unit" select="$rows[1]/@Unit"/>
          </xsl:call-template>
        </xsl:attribute>
        <xsl:for-each select="$rows">
          <Component Label="{translate(name(), $lower, $upper)}" Value="{@Value}"/>
        </xsl:for-each>
      </BulkLightEndInfo>
    </xsl:if>
  </xsl:template>

  <xsl:template match="BulkProperty/*">
    <xsl:if test="not(contains($lightEnds, concat('|', translate(name(), $upper, $lower), '|')))">
      <xsl:call-template name="property"/>
    </xsl:if>
  </xsl:template>

  <xsl:template match="Crude/Cut/*">
    <xsl:call-template name="property"/>
  </xsl:template>

  <!-- Writes the current property element under its host name, with the unit normalised. -->
  <xsl:template name="property">
    <xsl:variable name="n" select="translate(name(), $upper, $lower)"/>
    <xsl:variable name="name">
      <xsl:choose>
        <xsl:when test="$n = 'cut_volume'">CutYieldByVol</xsl:when>
        <xsl:when test="$n = 'cut_weight'">CutYieldByWt</xsl:when>
        <xsl:when test="$n = 'specific_gravity'">StdLiquidDensity</xsl:when>
        <xsl:when test="$n = 'sulfur'">SulfurByWt</xsl:when>
        <xsl:when test="$n = 'mercaptan_sulfur'">MercaptanSulfurByWt</xsl:when>
        <xsl:when test="$n = 'hydrogen_sulfide___dissolved'">HydrogenSulfide</xsl:when>
        <xsl:when test="$n = 'nitrogen'">NitrogenByWt</xsl:when>
        <xsl:when test="$n = 'basic_nitrogen'">BasicNitrogenByWt</xsl:when>
        <xsl:when test="$n = 'hydrogen'">HydrogenByWt</xsl:when>
        <xsl:when test="$n = 'carbon'">CarbonByWt</xsl:when>
        <xsl:when test="$n = 'pour_point'">PourPoint</xsl:when>
        <xsl:when test="$n = 'cloud_point'">CloudPoint</xsl:when>
        <xsl:when test="$n = 'freeze_point'">FreezePoint</xsl:when>
        <xsl:when test="$n = 'smoke_point'">SmokePt</xsl:when>
        <xsl:when test="$n = 'aniline_point'">AnilinePoint</xsl:when>
        <xsl:when test="$n = 'flash_point'">FlashPoint</xsl:when>
        <xsl:when test="$n = 'viscosity'">KinematicViscosity</xsl:when>
        <xsl:when test="$n = 'neutralization_number___tan'">TotalAcidNumber</xsl:when>
        <xsl:when test="contains($n, 'rvp')">RVP</xsl:when>
        <xsl:when test="$n = 'micro_carbon_residue'">MicroCarbonResidueByWt</xsl:when>
        <xsl:when test="$n = 'conradson_carbon_residue'">ConradsonCarbonByWt</xsl:when>
        <xsl:when test="$n = 'asphaltenes___c7'">AsphalteneByWt</xsl:when>
        <xsl:when test="$n = 'wax'">WaxContent</xsl:when>
        <xsl:when test="$n = 'salt'">SaltByWt</xsl:when>
        <xsl:when test="$n = 'water'">WaterByWt</xsl:when>
        <xsl:when test="$n = 'nickel'">NickelByWt</xsl:when>
        <xsl:when test="$n = 'vanadium'">VanadiumByWt</xsl:when>
        <xsl:when test="$n = 'iron'">IronByWt</xsl:when>
        <xsl:when test="$n = 'sodium'">SodiumByWt</xsl:when>
        <xsl:when test="$n = 'copper'">CopperByWt</xsl:when>
        <xsl:when test="$n = 'paraffins'">ParaffinsByVol</xsl:when>
        <xsl:when test="$n = 'naphthenes'">NaphthenesByVol</xsl:when>
        <xsl:when test="$n = 'aromatics___fia'">AromByVol</xsl:when>
        <xsl:when test="$n = 'aromatics___hdha'">AromByWt</xsl:when>
        <xsl:when test="$n = 'cetane_index'">CetaneIndex</xsl:when>
        <xsl:when test="$n = 'research_octane_number'">RONClear</xsl:when>
        <xsl:when test="$n = 'motor_octane_number'">MONClear</xsl:when>
        <xsl:when test="$n = 'uop_k_factor'">Watson_K</xsl:when>
        <xsl:otherwise><xsl:value-of select="name()"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:element name="{$name}">
      <xsl:copy-of select="@*"/>
      <xsl:attribute name="Unit">
        <xsl:call-template name="unit">
          <xsl:with-param name="unit" select="@Unit"/>
        </xsl:call-template>
      </xsl:attribute>
      <xsl:copy-of select="node()"/>
    </xsl:element>
  </xsl:template>

  <!-- The sheet's unit words in the spelling the host's unit table uses. -->
  <xsl:template name="unit">
    <xsl:param name="unit"/>
    <xsl:variable name="u" select="translate($unit, concat($upper, ' '), $lower)"/>
    <xsl:choose>
      <xsl:when test="$u = 'wt%'">wt %</xsl:when>
      <xsl:when test="$u = 'vol%'">vol %</xsl:when>
      <xsl:when test="$u = 'mg/gm' or $u = 'mgkoh/g'">mgKOH/g</xsl:when>
      <xsl:otherwise><xsl:value-of select="$unit"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
